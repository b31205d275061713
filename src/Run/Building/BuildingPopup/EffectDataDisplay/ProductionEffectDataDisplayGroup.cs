/*
 * Fills a building popup's resource, service, trait, relation and stat display slots from the
 * building's production effects, and keeps them current through event subscriptions.
 * ManageSubscriptions and ManageUnsubscriptions are a matched pair. They attach and detach Refresh
 * for the boost changes of productions 0 and 1, unlock changes and condition changes, plus a
 * handler for villager changes. Refresh walks each effect container and sends every datum, by its
 * type, to the matching display array through TryAffectDataDisplay. It advances that type's index
 * only when a slot accepted the datum, then hides every slot past the final indices.
 */
using Kingdom.Run.Building.BuildingIllegal;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Villager;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingPopup.EffectDataDisplay {
    public class ProductionEffectDataDisplayGroup : EffectDataDisplayGroup {
        /// <summary>
        /// When values are shown, a slot must exist, hold a villager or be an illegal slot, and be
        /// unlocked. Previews without values can always show effects.
        /// </summary>
        protected override bool CanShowEffects {
            get {
                if (ShouldDisplayValue) {
                    return WorkerSlot != null && (WorkerSlot.Villager != null || WorkerSlot is BuildingIllegalSlot) &&
                           !WorkerSlot.IsLocked;
                }

                return true;
            }
        }

        /// <summary>
        /// Must remove exactly what ManageSubscriptions added. The HasConditions guard is repeated
        /// so the same condition handler is detached.
        /// </summary>
        protected override void ManageUnsubscriptions() {
            if (BuildingSlot is WorkerSlot workerSlot) {
                workerSlot.Building.BuildingUpgrades.GetProductionAtIndex(0).OnBoostProductionChanged -= Refresh;
                workerSlot.Building.BuildingUpgrades.GetProductionAtIndex(1).OnBoostProductionChanged -= Refresh;
                workerSlot.Building.BuildingUpgrades.UnlockProduction.OnUnlockProductionChanged -= Refresh;
                workerSlot.OnVillagerChanged -= OnVillagerChanged;

                if (workerSlot.Building.BuildingEffects.HasConditions) {
                    workerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged -= Refresh;
                }
            }

            // Runs whatever the slot type, unlike the slot-specific removals above.
            UnSubscribeVillagerStatEvent();
        }

        protected override void ManageSubscriptions(BuildingSlot newBuildingSlot) {
            if (newBuildingSlot is WorkerSlot workerSlot) {
                // Two productions, at index 0 and index 1, are watched.
                workerSlot.Building.BuildingUpgrades.GetProductionAtIndex(0).OnBoostProductionChanged += Refresh;
                workerSlot.Building.BuildingUpgrades.GetProductionAtIndex(1).OnBoostProductionChanged += Refresh;
                workerSlot.Building.BuildingUpgrades.UnlockProduction.OnUnlockProductionChanged += Refresh;

                workerSlot.OnVillagerChanged += OnVillagerChanged;

                if (workerSlot.Building.BuildingEffects.HasConditions) {
                    workerSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged += Refresh;
                }
            }
        }

        public override void Refresh() {
            // Refresh then reads the per-type display indices (ResourceDisplayIndex and the
            // others) as the starting points for filling.
            base.Refresh();

            if (CanShowEffects && Building.BuildingEffects.HasProdEffects) {
                for (int i = 0; i < Building.BuildingEffects.ProductionsEffects.Effects.Length; i++) {
                    // The cap is checked only before each effect container, not before each datum.
                    if (HasTooManyDisplayedObject()) {
                        break;
                    }

                    if (Building.BuildingEffects.ProductionsEffects.Effects[i] is not IProductionEffectDataContainer productionEffectDataContainer) {
                        continue;
                    }

                    // When values are hidden, canProduce is false. When shown, it is true if the
                    // building has no conditions or its conditions allow this worker slot.
                    bool canProduce = ShouldDisplayValue;

                    if (ShouldDisplayValue) {
                        canProduce = !Building.BuildingEffects.HasConditions ||
                                     Building.BuildingEffects.ProductionsEffects.ProductionConditions.CanProduce(WorkerSlot);
                    }

                    foreach (ProductionEffectData productionEffectData in productionEffectDataContainer.GetProductionEffectData(
                                 ShouldDisplayValue ? WorkerSlot : null, Building, canProduce)) {
                        switch (productionEffectData) {
                            case ResourceProductionEffectData resourceProductionEffectData:
                                // The index moves only when the display accepted the datum, so a
                                // rejected datum leaves no gap.
                                if (TryAffectDataDisplay(resourceProductionEffectData, ResourceEffectDataDisplays, ResourceDisplayIndex)) {
                                    ResourceDisplayIndex++;
                                }

                                break;
                            case ServiceProductionEffectData serviceProductionEffectData:
                                if (TryAffectDataDisplay(serviceProductionEffectData, ServiceEffectDataDisplays, ServiceDisplayIndex)) {
                                    ServiceDisplayIndex++;
                                }

                                break;
                            case TraitProductionEffectData traitProductionEffectData:
                                // Parsed as (no villager and traits not allowed without a worker)
                                // or display rejected. Either case skips to the next datum without
                                // advancing TraitDisplayIndex.
                                if (WorkerSlot?.Villager == null && !CanDisplayTraitIfThereIsNoWorker ||
                                    !TryAffectDataDisplay(traitProductionEffectData, TraitEffectDataDisplays, TraitDisplayIndex)) {
                                    continue;
                                }

                                TraitDisplayIndex++;

                                break;
                            case RelationProductionEffectData relationProductionEffectData:
                                if (TryAffectDataDisplay(relationProductionEffectData, RelationEffectDataDisplays, RelationDisplayIndex)) {
                                    RelationDisplayIndex++;
                                }

                                break;
                            // Stat displays are filled here; unused ones are hidden by the loops
                            // below.
                            case StatEffectData statEffectData:
                                if (TryAffectDataDisplay(statEffectData, StatEffectDataDisplays, StatDisplayIndex)) {
                                    StatDisplayIndex++;
                                }

                                break;
                        }
                    }
                }
            }

            if (EmptyConditionImage != null) {
                // The empty-state image appears only when effects may be shown but none were
                // displayed.
                EmptyConditionImage.SetActive(CanShowEffects && ComputeAmountOfDisplayedObject() == 0);
            }

            // These loops hide slots left over from earlier refreshes. Each type's index ends at
            // its array length.
            while (ResourceDisplayIndex < ResourceEffectDataDisplays.Length) {
                ResourceEffectDataDisplays[ResourceDisplayIndex].gameObject.SetActive(false);
                ResourceDisplayIndex++;
            }

            while (ServiceDisplayIndex < ServiceEffectDataDisplays.Length) {
                ServiceEffectDataDisplays[ServiceDisplayIndex].gameObject.SetActive(false);
                ServiceDisplayIndex++;
            }

            while (TraitDisplayIndex < TraitEffectDataDisplays.Length) {
                TraitEffectDataDisplays[TraitDisplayIndex].gameObject.SetActive(false);
                TraitDisplayIndex++;
            }

            while (RelationDisplayIndex < RelationEffectDataDisplays.Length) {
                RelationEffectDataDisplays[RelationDisplayIndex].gameObject.SetActive(false);
                RelationDisplayIndex++;
            }

            while (StatDisplayIndex < StatEffectDataDisplays.Length) {
                StatEffectDataDisplays[StatDisplayIndex].gameObject.SetActive(false);
                StatDisplayIndex++;
            }
        }
    }
}
