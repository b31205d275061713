/*
 * Lists a villager's work abilities, one display per slot, in the order given by
 * Work.GetWorksOrderedByAbility. ChangeVillager only stores the villager, and Refresh fills the
 * displays.
 */
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Work;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup.Meeting
{
    public class DatingPopupWorkAbilitiesPanel : MonoBehaviour
    {
        #region public properties
        public Villager.Villager LinkedVillager { get; private set; }
        #endregion

        #region private attributes
        [SerializeField] private WorkAbilityDisplay[] workAbilityDisplays;
        #endregion

        #region public methods
        public void ChangeVillager(Villager.Villager newVillager)
        {
            // Does not refresh; the caller must call Refresh afterwards for the displays to
            // change.
            if (newVillager == LinkedVillager) return;
            LinkedVillager = newVillager;
        }
        
        public void Refresh()
        {
            // Nothing is drawn without a villager or assigned displays.
            if (LinkedVillager == null || workAbilityDisplays == null) return;
            var works = Work.GetWorksOrderedByAbility(LinkedVillager, false);
            for (int i = 0; i < workAbilityDisplays.Length; i++)
            {
                // Display i takes the i-th work in ability order, so the returned list must hold
                // at least as many works as there are displays.
                workAbilityDisplays[i].SetWorkEnvironment(works[i], LinkedVillager);
                workAbilityDisplays[i].Refresh();
            }
        }
        #endregion
    }
}
