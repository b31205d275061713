/*
 * Opens a villager's character sheet from a journal link whose parameter is the villager's id. The
 * villager is looked up in the villager owner's VillagersHistory. Other popups are closed unless
 * the villager popup is already open, and the popup is then switched to that villager, refreshed
 * and opened.
 */
namespace Kingdom.Run.Town.TownJournal.TextLink
{
    using Application.Generic;
    
    using UnityEngine;
    
    using Run.Villager;

    [CreateAssetMenu(fileName = "Character Sheet Text Link", menuName = "Kingdom/Town Journal/Text Link/Character Sheet", order = 0)]
    public class TownJournalCharacterSheetTextLink : TownJournalTextLink
    {
        public override void TriggerAction(string actionParameter)
        {
            if (!string.IsNullOrEmpty(actionParameter))
            {
                Villager villager = TPLib.TPSingleton<TownManager>.Instance.VillagerOwner.VillagersHistory.Find(aVillager => aVillager.Id == actionParameter);
                // An id that matches no villager only logs a warning, and nothing is opened.
                if (villager != null)
                {
                    if (!TPLib.TPSingleton<UILinker>.Instance.VillagerPopup.CurrentOpened)
                    {
                        Kingdom.Application.Generic.Popup.Popup.CloseAll();
                    }

                    // The villager is changed before Refresh so that the popup shows the new
                    // villager.
                    TPLib.TPSingleton<UILinker>.Instance.VillagerPopup.ChangeVillager(villager);
                    TPLib.TPSingleton<UILinker>.Instance.VillagerPopup.Refresh();
                    TPLib.TPSingleton<UILinker>.Instance.VillagerPopup.Open();
                }
                else
                {
                    Debug.LogWarning($"Trying to open a villager's sheet with id: {actionParameter}, but villager not found !");
                }
            }
        }
    }
}
