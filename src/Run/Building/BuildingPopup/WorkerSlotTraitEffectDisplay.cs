/*
 * Shows a trait icon and the villager amount from TraitAndVillagerAmountWithBonus for a worker
 * slot, and hides itself when that amount is zero. Its wiring follows the resource effect display:
 * ChangeWorkerSlot subscribes AdaptResourceValue to the building's production entries at indices 0
 * and 1 and AddVillagerEvent to villager changes. AddVillagerEvent keeps AdaptResourceValue on the
 * current villager's primary-skill stat. Refresh sets the icon by trait id and then recomputes the
 * amount.
 */
using TPLib;
using UnityEngine;
using TMPro;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Stat;
using Kingdom.Run.Villager;
using UnityEngine.UI;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class WorkerSlotTraitEffectDisplay : MonoBehaviour
    {
        public WorkerSlot WorkerSlot { get; private set; }
        public TraitAndVillagerAmountWithBonus TraitAndVillagerAmountWithBonus { get; private set; }
        [SerializeField] private Image traitIcon;
        [SerializeField] private DataSpriteDictionary iconsDictionary;
        [SerializeField] private TextMeshProUGUI amountProduceText;
        private Villager.Villager villager;

        /// <summary>
        /// Only stores the data; Refresh must follow to draw the icon and amount.
        /// </summary>
        public void ChangeTraitAndVillagerAmount(TraitAndVillagerAmountWithBonus newTraitAndVillagerAmountWithBonus)
        {
            if (newTraitAndVillagerAmountWithBonus == TraitAndVillagerAmountWithBonus) return;
            TraitAndVillagerAmountWithBonus = newTraitAndVillagerAmountWithBonus;
        }

        public void ChangeWorkerSlot(WorkerSlot newWorkerSlot)
        {
            if (newWorkerSlot == WorkerSlot) return;
            if (WorkerSlot != null)
            {
                WorkerSlot.Building.BuildingUpgrades.GetProductionAtIndex(0).OnBoostProductionChanged -= AdaptResourceValue;
                WorkerSlot.Building.BuildingUpgrades.GetProductionAtIndex(1).OnBoostProductionChanged -= AdaptResourceValue;
                WorkerSlot.OnVillagerChanged -= AddVillagerEvent;
            }
            if (newWorkerSlot != null)
            {
                newWorkerSlot.Building.BuildingUpgrades.GetProductionAtIndex(0).OnBoostProductionChanged += AdaptResourceValue;
                newWorkerSlot.Building.BuildingUpgrades.GetProductionAtIndex(1).OnBoostProductionChanged += AdaptResourceValue;
                newWorkerSlot.OnVillagerChanged += AddVillagerEvent;
            }
            // Cleared before WorkerSlot changes, so stat unsubscription uses the old slot's skill
            // id.
            AddVillagerEvent(null);
            WorkerSlot = newWorkerSlot;
            AddVillagerEvent(newWorkerSlot?.Villager);
            AdaptResourceValue();
        }

        public void Refresh()
        {
            if (TraitAndVillagerAmountWithBonus == null) return;

            traitIcon.sprite = iconsDictionary.GetSpriteById(TraitAndVillagerAmountWithBonus.Trait.Id);
            AdaptResourceValue();
        }

        private void AddVillagerEvent(Villager.Villager newVillager)
        {
            // The same villager needs no rewiring, which also makes the null call in
            // ChangeWorkerSlot do nothing when none is stored.
            if (newVillager == villager) return;
            // The stat is found through the slot's building, so without a slot only the stored
            // villager changes.
            if(WorkerSlot != null)
            {
                if (villager != null)
                {
                    villager.StatsOwner.GetStatById(WorkerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).OnStatChanged -= AdaptResourceValue;
                }
                if (newVillager != null)
                {
                    newVillager.StatsOwner.GetStatById(WorkerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).OnStatChanged += AdaptResourceValue;
                }
            }    
            villager = newVillager;
        }

        private void AdaptResourceValue()
        {
            if (TraitAndVillagerAmountWithBonus == null || WorkerSlot == null) return;

            int amount = TraitAndVillagerAmountWithBonus.VillagerAmount.GetFinalAmount(WorkerSlot);
            // A zero amount deactivates this GameObject; the subscriptions stay, so a later
            // non-zero amount activates it again.
            gameObject.SetActive(amount != 0);
            if (amount == 0) return;

            bool workerState = WorkerSlot.Building.BuildingUpgrades.UnlockProduction.UnlockProductionState;

            amountProduceText.text = string.Format("x{0}", amount);
        }

        private void OnDestroy()
        {
            if (WorkerSlot != null)
            {
                // Runs while WorkerSlot is still set, so the primary-skill stat can be found and
                // unsubscribed.
                AddVillagerEvent(null);
                WorkerSlot.Building.BuildingUpgrades.GetProductionAtIndex(0).OnBoostProductionChanged -= AdaptResourceValue;
                WorkerSlot.Building.BuildingUpgrades.GetProductionAtIndex(1).OnBoostProductionChanged -= AdaptResourceValue;
                WorkerSlot.OnVillagerChanged -= AddVillagerEvent;
            }
        }
    }
}
