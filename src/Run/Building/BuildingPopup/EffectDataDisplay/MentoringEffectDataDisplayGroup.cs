/*
 * Fills this group's trait display slots with the town-wide mentoring effects, but only when the
 * building has mentoring. It walks the mentoring owner's effects and asks each effect container
 * for its production data. It keeps only the trait data and assigns each one to the next free
 * trait display. A single running traitIndex links the fill loop to the final loop, which hides
 * every slot that was not used in this pass. Filling stops as soon as the displayed count exceeds
 * MaxEffectToDisplay or the trait slots run out.
 */
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingPopup.EffectDataDisplay {
    public class MentoringEffectDataDisplayGroup : EffectDataDisplayGroup {
        protected override bool CanShowEffects => true;

        public override void Refresh() {
            // Cursor into TraitEffectDataDisplays. It is shared by every effect, so slots are
            // filled in order across all containers.
            int traitIndex = 0;

            if (CanShowEffects && Building.HasMentoring) {
                for (int i = 0; i < TPSingleton<TownManager>.Instance.MentoringOwner.MentorEffects.Effects.Length; i++) {
                    // The limit is checked before each effect and again before each datum below,
                    // so a long container cannot overrun the cap.
                    if (ComputeAmountOfDisplayedObject() > MaxEffectToDisplay) {
                        break;
                    }

                    if (TPSingleton<TownManager>.Instance.MentoringOwner.MentorEffects.Effects[i] is not IProductionEffectDataContainer
                        productionEffectDataContainer) {
                        continue;
                    }

                    // No production conditions are consulted here. The data is computed as
                    // producing exactly when values are being shown.
                    bool canProduce = ShouldDisplayValue;

                    foreach (ProductionEffectData productionEffectData in productionEffectDataContainer.GetProductionEffectData(
                                 ShouldDisplayValue ? WorkerSlot : null, Building, canProduce)) {
                        if (productionEffectData is not TraitProductionEffectData traitProductionEffectData) {
                            continue;
                        }

                        if (traitIndex >= TraitEffectDataDisplays.Length ||
                            ComputeAmountOfDisplayedObject() > MaxEffectToDisplay) {
                            break;
                        }

                        TraitEffectDataDisplays[traitIndex].gameObject.SetActive(true);

                        // The data must be set before Refresh, which reads it to draw the value
                        // and icon.
                        TraitEffectDataDisplays[traitIndex].ChangeProductionEffectData(traitProductionEffectData);
                        TraitEffectDataDisplays[traitIndex].Refresh();

                        traitIndex++;
                    }
                }
            }

            if (EmptyConditionImage != null) {
                // The empty-state image appears only when effects may be shown but nothing ended
                // up displayed.
                EmptyConditionImage?.SetActive(CanShowEffects && ComputeAmountOfDisplayedObject() == 0);
            }

            // Hides slots left over from earlier refreshes. For example, with 4 displays and 2
            // filled, indices 2 and 3 are disabled.
            while (traitIndex < TraitEffectDataDisplays.Length) {
                TraitEffectDataDisplays[traitIndex].gameObject.SetActive(false);
                traitIndex++;
            }
        }
    }
}
