/*
 * Fills pooled trait and stat displays from a building's mentoring effects for a student slot,
 * then hides every display that was not used. Refresh re-runs whenever the slot's aspiration
 * chances change or the current villager's traits change. ManageSubscriptions and
 * ManageUnsubscriptions attach and detach those handlers when the slot changes, and
 * OnVillagerChanged moves the trait handler from the old villager to the new one.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Misc;
using Kingdom.Run.Villager.Trait;
using Sirenix.Utilities;
using TPLib.Localization;

namespace Kingdom.Run.Building.BuildingPopup.EffectDataDisplay
{
	public class StudentEffectDataDisplayGroup : EffectDataDisplayGroup
	{
        /// <summary>
        /// Always true here, so mentoring effects are listed and the empty-state check can apply.
        /// </summary>
        protected override bool CanShowEffects => true;
        protected override void ManageUnsubscriptions()
        {
            base.ManageUnsubscriptions();
            if (!(this.BuildingSlot is StudentSlot slot))
            {
                return;
            }
            // Mirrors ManageSubscriptions so that no handler on the old slot or its villager
            // survives a slot change.
            slot.OnAspirationEvolChancesChanged -= this.Refresh;
            if (slot.Villager != null)
            {
                slot.Villager.TraitsOwner.OnTraitsChanged -= this.Refresh;
            }
        }

        protected override void ManageSubscriptions(BuildingSlot newBuildingSlot)
        {
            base.ManageSubscriptions(newBuildingSlot);
            if (!(newBuildingSlot is StudentSlot newSlot))
            {
                return;
            }
            newSlot.OnAspirationEvolChancesChanged += this.Refresh;
            if (newSlot.Villager != null)
            {
                newSlot.Villager.TraitsOwner.OnTraitsChanged += this.Refresh;
            }
        }

        protected override void OnVillagerChanged(Villager.Villager newVillager)
        {
            // Returning for the same villager keeps the trait handler from being attached twice.
            if (newVillager == this.villager || WorkerSlot == null)
            {
                return;
            }
            if (this.villager != null)
            {
                this.villager.TraitsOwner.OnTraitsChanged -= this.Refresh;
            }
            if (newVillager != null)
            {
                newVillager.TraitsOwner.OnTraitsChanged += this.Refresh;
            }
            // The base call comes after the trait handler has been moved.
            base.OnVillagerChanged(newVillager);
        }
        public override void Refresh()
        {
            // Each counter is the next free display in its pool; afterwards it is also the first
            // index to hide.
            int scriptCounter = 0;
            int aspirationCounter = 0;
            if (CanShowEffects)
            {
                if (this.Building.HasMentoring || this.Building.HasMentoringEffects)
                {
                    for (int i = 0; i < this.Building.BuildingEffects.MentoringEffects.Effects.Length; ++i)
                    {
                        // Stops adding effects once ComputeAmountOfDisplayedObject exceeds
                        // MaxEffectToDisplay.
                        if (ComputeAmountOfDisplayedObject() > MaxEffectToDisplay)
                        {
                            break;
                        }
                        if (this.Building.BuildingEffects.MentoringEffects.Effects[i] is not IProductionEffectDataContainer productionEffect)
                        {
                            continue;
                        }
                        bool activeForDisplay = this.ShouldDisplayValue;
                        // The worker slot is passed only when values should be shown; otherwise
                        // null is passed.
                        ProductionEffectData[] effectDatas = productionEffect.GetProductionEffectData(this.ShouldDisplayValue ? this.WorkerSlot : null, this.Building, activeForDisplay);
                        for (int effectDataIndex = 0; effectDataIndex < effectDatas.Length; ++effectDataIndex)
                        {
                            if (effectDatas[effectDataIndex] is TraitProductionEffectData traitData)
                            {
                                // This break leaves only the inner loop; the next mentoring effect
                                // is still examined.
                                if (scriptCounter >= this.TraitEffectDataDisplays.Length || ComputeAmountOfDisplayedObject() > MaxEffectToDisplay)
                                {
                                    break;
                                }
                                this.TraitEffectDataDisplays[scriptCounter].gameObject.SetActive(true);
                                this.TraitEffectDataDisplays[scriptCounter].ChangeProductionEffectData(traitData);
                                this.TraitEffectDataDisplays[scriptCounter].Refresh();
                                scriptCounter++;
                            }
                            // Stat data fills the stat pool in the same way; running out of either
                            // pool ends the inner loop for this effect.
                            if (effectDatas[effectDataIndex] is StatEffectData aspirationData)
                            {
                                if (aspirationCounter >= this.StatEffectDataDisplays.Length || ComputeAmountOfDisplayedObject() > MaxEffectToDisplay)
                                {
                                    break;
                                }
                                this.StatEffectDataDisplays[aspirationCounter].gameObject.SetActive(true);
                                this.StatEffectDataDisplays[aspirationCounter].ChangeProductionEffectData(aspirationData);
                                this.StatEffectDataDisplays[aspirationCounter].Refresh();
                                aspirationCounter++;
                            }
                        }
                    }
                }
            }
            if (this.EmptyConditionImage != null)
            {
                // The empty indicator appears only when effects can be shown and nothing is
                // displayed.
                this.EmptyConditionImage?.SetActive(CanShowEffects && ComputeAmountOfDisplayedObject() == 0);
            }
            // Example: with four trait displays and two filled, indices 2 and 3 are hidden.
            while (scriptCounter < this.TraitEffectDataDisplays.Length)
            {
                this.TraitEffectDataDisplays[scriptCounter].gameObject.SetActive(false);
                scriptCounter++;
            }
            for (; aspirationCounter < this.StatEffectDataDisplays.Length; ++aspirationCounter)
            {
                this.StatEffectDataDisplays[aspirationCounter].gameObject.SetActive(false);
            }
        }
    }
}
