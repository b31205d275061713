namespace Kingdom.Run.Town.TownJournal.TextLink
{
    using Application.Generic.Popup;
    
    using UnityEngine;
    
    using Run.Villager;

    [CreateAssetMenu(fileName = "Villager Home Text Link", menuName = "Kingdom/Town Journal/Text Link/Villager Home", order = 0)]
    public class TownJournalVillagerHomeTextLink : TownJournalTextLink
    {
        public override void TriggerAction(string actionParameter)
        {
            if (!string.IsNullOrEmpty(actionParameter))
            {
                Villager villager = TPLib.TPSingleton<TownManager>.Instance.VillagerOwner.VillagersHistory.Find(aVillager => aVillager.Id == actionParameter);
                
                //If the villager is not found we can't move to the home, else if the villager dosen't have a liveable anymore, he can't either
                if (villager != null && villager.Family != null && villager.Family.Liveable != null)
                {
                    // All popups are closed unconditionally before moving to the home.
                    Popup.CloseAll();
                    villager.Family.Liveable.GoToLiveable(true, true);
                }
                else
                {
                    Debug.LogWarning($"Trying to open a villager's home with id: {actionParameter}, but villager is either not found or has no home anymore !");
                }
            }
        }
    }
}
