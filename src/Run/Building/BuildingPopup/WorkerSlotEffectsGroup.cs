/*
 * Drives the effect icons shown for one building slot in the building popup: it decides which
 * effect displays are visible and how the grid is padded. ChangeBuildingSlot passes the slot to
 * every resource display, cast to a WorkerSlot and so null for other slot types, and moves the
 * Refresh subscription from the old building's unlock-production event to the new one. Refresh
 * reads the slot's type, lock state, villager and the building's production effects and
 * conditions. It then toggles the relation, trait and service displays, counts the effects and
 * sets the top padding and the empty-state image. ChangeBuildingSlot does not call Refresh itself,
 * so callers refresh after switching slots.
 */
using System;
using TPLib;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Kingdom.Run.Building.BuildingIllegal;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Villager;
using System.Linq;
using Kingdom.Run.Building.Building_Production;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class WorkerSlotEffectsGroup : MonoBehaviour
    {
        /// <summary>
        /// Slot currently shown; null until ChangeBuildingSlot first runs.
        /// </summary>
        public BuildingSlot BuildingSlot { get; private set; }
        [SerializeField] private GridLayoutGroup displaysLayoutGroup = null;
        /// <summary>
        /// Top padding used when at most one effect is counted; the next field is used when more
        /// than one is.
        /// </summary>
        [SerializeField] private int layoutGroupSoloTopPadding;
        [SerializeField] private int layoutGroupSeveralTopPadding = 30;
        [FormerlySerializedAs("effectDisplays")]
        [SerializeField] private WorkerSlotResourceEffectDisplay[] resourceEffectDisplays = null;
        [SerializeField] private WorkerSlotServiceEffectDisplay[] serviceEffectDisplays = null;
        [SerializeField] private WorkerSlotTraitEffectDisplay[] workerSlotTraitEffectDisplays = null;
        [SerializeField] private WorkerSlotRelationEffectDisplay relationEffectDisplay = null;
        /// <summary>
        /// Both fields share one display type; the first is toggled by the trait flag in Refresh
        /// and the second by the service flag.
        /// </summary>
        [SerializeField] private WorkerSlotBadEffectDisplay badEffectDisplay = null;
        [SerializeField] private WorkerSlotBadEffectDisplay goodEffectDisplay = null;
        [SerializeField] private Image emptyEffectImage = null;
        public void ChangeBuildingSlot(BuildingSlot newBuildingSlot)
        {
            // Reassigning the same slot does nothing, which also keeps Refresh from being
            // subscribed twice.
            if (newBuildingSlot == BuildingSlot) return;
            for (int i = 0; i < resourceEffectDisplays.Length; i++)
            {
                resourceEffectDisplays[i].ChangeWorkerSlot(newBuildingSlot as WorkerSlot);
            }
            // The old building is unsubscribed before BuildingSlot is overwritten, since it can no
            // longer be reached afterwards.
            if (BuildingSlot != null)
            {
                BuildingSlot.Building.BuildingUpgrades.UnlockProduction.OnUnlockProductionChanged -= Refresh;
            }
            BuildingSlot = newBuildingSlot;
            BuildingSlot.Building.BuildingUpgrades.UnlockProduction.OnUnlockProductionChanged += Refresh;
        }

        public void Refresh()
        {
            bool hasEffect = false;
            int effectCounter = 0;

            WorkerSlot slot = BuildingSlot as WorkerSlot;

            // Worker mode needs an unlocked WorkerSlot that either has a villager or is a
            // BuildingIllegalSlot, which counts as staffed even when empty.
            bool isWorkerDisplayMode = slot != null && ((slot.Villager != null) || (slot is BuildingIllegalSlot)) && !slot.IsLocked;
            
            // Default to false (won't show the display) which can be overriden
            bool showTraitDisplay = false;
            // The trait display turns on for an unlocked illegal slot whose building has a
            // resource-type production condition, or for an unlocked castle penalty slot that has
            // no villager; the effect loop below can also turn it on.
            if(slot != null && !slot.IsLocked)
            {
                // Check for indexer (guild for example) only showing resource display when needed
                if(slot is BuildingIllegalSlot && slot.Building.BuildingEffects.HasConditions
                    && System.Array.Find(slot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.Conditions, condition => condition is ResourceProductionCondition || condition is RandomResourceProductionCondition) != null)
                {
                    showTraitDisplay = true;
                }
                // Check for worker penalty log display only for castle slots only when villager is missing
                else if (slot is CastleWorkerPenaltySlot)
                {
                    showTraitDisplay = slot.Villager == null;
                }
            }

            bool isServiceDisplayMode = slot != null && !slot.IsLocked && slot is BuildingServiceSlot;
            // The relation display needs worker mode, a noble slot and at least one
            // NobleAddRelationsEffect among the building's production effects.
            bool showRelationDisplay = isWorkerDisplayMode && slot is NobleWorkerSlot && slot.Building.BuildingEffects.HasProdEffects && slot.Building.BuildingEffects.ProductionsEffects.Effects.FirstOrDefault(effect => effect is NobleAddRelationsEffect) != null;

            // Outside worker mode nothing is counted from production effects, so a locked or empty
            // slot reaches the counter only through the display flags.
            if (isWorkerDisplayMode && slot.Building.BuildingEffects.HasProdEffects)
            {
                if (slot.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect != null)
                {
                    // Adds one per produced resource; a building producing two resources
                    // contributes 2.
                    for (int i = 0; i < slot.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.ResourcesProduce.Length; i++)
                    {
                        effectCounter++;
                    }
                }

                // A RandomAddTraitBuildingEffect enables the trait display, and an
                // AddTraitWithStatBonusEffect enables the service display even on slots that are
                // not service slots.
                for (int j = 0; j < slot.Building.BuildingEffects.ProductionsEffects.Effects.Length; j++)
                {
                    if(!showTraitDisplay && slot.Building.BuildingEffects.ProductionsEffects.Effects[j] is RandomAddTraitBuildingEffect)
                    {
                        showTraitDisplay = true;
                    }
                    if (!isServiceDisplayMode && slot.Building.BuildingEffects.ProductionsEffects.Effects[j] is AddTraitWithStatBonusEffect)
                    {
                        isServiceDisplayMode = true;
                    }

                    if (hasEffect) break;
                }
            }

            relationEffectDisplay.gameObject.SetActive(showRelationDisplay);
            badEffectDisplay.gameObject.SetActive(showTraitDisplay);
            goodEffectDisplay.gameObject.SetActive(isServiceDisplayMode);
            // Each shown display adds one; for example two produced resources plus the trait
            // display give 3, so the several-effects padding is used.
            effectCounter += (showTraitDisplay ? 1 : 0) + (isServiceDisplayMode ? 1 : 0) + (showRelationDisplay ? 1 : 0);
            displaysLayoutGroup.padding.top = effectCounter > 1 ? layoutGroupSeveralTopPadding : layoutGroupSoloTopPadding;
            // The empty image appears only in worker mode when nothing at all was counted or
            // shown.
            emptyEffectImage.enabled = isWorkerDisplayMode && effectCounter == 0 && !showTraitDisplay && !isServiceDisplayMode && !showRelationDisplay;
        }

        /// <summary>
        /// Drops the unlock-production subscription so the building's event stops calling this
        /// component after it is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (BuildingSlot != null)
            {
                BuildingSlot.Building.BuildingUpgrades.UnlockProduction.OnUnlockProductionChanged -= Refresh;
            }
        }
    }
}
