/*
 * Castle version of the family page, where the sovereign's age decides whether the adult slots and
 * the resources bar are available. Each sovereign passed to CheckOnSovereignChanged is remembered
 * and subscribed to for age step changes, and the previous one is unsubscribed first. Reaching
 * adulthood triggers a full Refresh; other step changes only swap the age-specific tree. Refresh
 * toggles the locked and unlocked canvas groups and signals a resources-bar change, which lets the
 * hosting popup update the bar's alpha.
 */
using Framework;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Identity;
using UnityEngine;

namespace Kingdom.Run.House.HousePopup
{
    public class HousePopupCastleFamilyPage : HousePopupFamilyPage
    {
        [SerializeField]
        [Tooltip("Displayed when owner is adult")]
        private CanvasGroup[] unlockedAdultCanvasGroups;
        [SerializeField]
        [Tooltip("Displayed when owner is underage")]
        private CanvasGroup[] lockedAdultCanvasGroups;

        [SerializeField]
        [Tooltip("Must be ordered from younger to older, because we use age step id to match the game object")]
        private GameObject[] notAdultOwnerTrees;

        /// <summary>
        /// Holds the sovereign whose aging event is subscribed, so it can be unsubscribed later.
        /// </summary>
        private Villager.Villager previousSovereign;

        /// <summary>
        /// True when there is no slot, no villager, or a villager at or past Adult; only an
        /// underage owner locks the adult slots.
        /// </summary>
        public bool CanDisplayAdultSlots => OwnerSlot.VillagerSlot == null || (OwnerSlot.VillagerSlot.Villager == null) || (OwnerSlot.VillagerSlot.Villager != null && OwnerSlot.VillagerSlot.Villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId >= AgeStepId.Adult);
        public override bool CanDislayResourcesBar => OwnerSlot.VillagerSlot?.Villager == null || OwnerSlot.VillagerSlot.Villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId >= AgeStepId.Adult;

        public override void Refresh()
        {
            base.Refresh();

            RefreshAdultSlots();
            RefreshActiveTree();

            //Update alpha for resources bar display
            TriggerOnCanDisplayResourcesBarChanged();
        }


        protected override void CheckOnSovereignChanged(Villager.Villager newSovereign)
        {
            base.CheckOnSovereignChanged(newSovereign);

            // previousSovereign still refers to the old sovereign here, so the unsubscribe must
            // run before it is overwritten.
            UnSubscribeSovereignEvents();

            previousSovereign = newSovereign;

            if (newSovereign != null)
            {
                newSovereign.Identity.PhysicalIdentity.PhysicalAging.OnDetailedAgeStepChanged += CheckSovereignAgeStepChanged;
            }
        }

        protected void CheckSovereignAgeStepChanged(AgeStepId oldAgeStepId, AgeStepId newAgeStepId)
        {
            // Also true for a move from Adult to a later step, since Adult passes both checks;
            // only this branch refreshes the adult slots.
            if (oldAgeStepId <= AgeStepId.Adult && newAgeStepId >= AgeStepId.Adult)
            {
                Refresh();

                //Update alpha for resources bar display
                TriggerOnCanDisplayResourcesBarChanged();
            }
            else
            {
                RefreshActiveTree();
            }
        }

        protected void RefreshAdultSlots()
        {
            // The unlocked and locked groups are always set opposite to each other.
            if (CanDisplayAdultSlots)
            {
                for (var i = 0; i < unlockedAdultCanvasGroups.Length; i++)
                    unlockedAdultCanvasGroups[i].ChangeDisplay(true);

                for (var i = 0; i < lockedAdultCanvasGroups.Length; i++)
                    lockedAdultCanvasGroups[i].ChangeDisplay(false);
            }
            else
            {
                for (var i = 0; i < unlockedAdultCanvasGroups.Length; i++)
                    unlockedAdultCanvasGroups[i].ChangeDisplay(false);

                for (var i = 0; i < lockedAdultCanvasGroups.Length; i++)
                    lockedAdultCanvasGroups[i].ChangeDisplay(true);
            }
        }

        /// <summary>
        /// Runs only for an underage owner; with an adult owner the trees keep their last state.
        /// The tree index is the age step cast to int. Example: a step whose value is 1 activates
        /// notAdultOwnerTrees[1] and turns the others off.
        /// </summary>
        protected void RefreshActiveTree()
        {
            if (!CanDisplayAdultSlots)
            {
                var villager = OwnerSlot.VillagerSlot?.Villager;
                if (villager != null)
                {
                    var ageStepId = villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId;

                    if (notAdultOwnerTrees != null && notAdultOwnerTrees.Length > 0)
                    {
                        for (var i = 0; i < notAdultOwnerTrees.Length; i++)
                        {
                            if (i == (int)ageStepId)
                            {
                                notAdultOwnerTrees[i].SetActive(true);
                            }
                            else
                            {
                                notAdultOwnerTrees[i].SetActive(false);
                            }
                        }
                    }
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Drops the aging subscription so the sovereign no longer calls into this destroyed
            // page.
            UnSubscribeSovereignEvents();
        }

        private void UnSubscribeSovereignEvents()
        {
            if (previousSovereign != null)
            {
                previousSovereign.Identity.PhysicalIdentity.PhysicalAging.OnDetailedAgeStepChanged -= CheckSovereignAgeStepChanged;
            }
        }
    }
}
