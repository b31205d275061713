/*
 * Shows one student slot of a building popup as a drop target for villagers, and keeps its
 * portrait, work gauge, stat displays and effect list pointed at the building slot it currently
 * shows. ChangeVillagerSlot moves the gauge-completed subscription from the old slot to the new
 * one, and passes the new slot to the gauge and the effect group before the base class stores it.
 * DropVillager assigns the villager and calls Refresh, which toggles the filled and empty panels
 * by whether the slot holds a villager. OnDestroy removes the remaining subscription so the
 * building slot no longer holds a handler on this display's portrait.
 */
using Framework;
using Kingdom.Application.Localisation;
using Kingdom.Run.Building.BuildingPopup.EffectDataDisplay;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Stat.Display;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Identity.Portrait;
using Kingdom.Run.Villager.Slot;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable Unity.PerformanceCriticalCodeInvocation
// ReSharper disable Unity.NoNullPropagation
// ReSharper disable Unity.PreferNonAllocApi

namespace Kingdom.Run.Building.BuildingPopup.Mentoring
{
    public class BuildingPopupStudentSlot : UnlockableSlotDisplay
    {
        [SerializeField] private Image slotBGImage;
        [SerializeField] private Sprite bgStudent;
        [SerializeField] private Sprite bgStudentHover;

        [SerializeField] private StatValueDisplay intelligenceDisplay;
        [SerializeField] private StatDisplay skillDisplay;
        [SerializeField] private CanvasGroup bottomEmptyPanelsCanvasGroup;
        [SerializeField] private CanvasGroup bottomFilledPanelsCanvasGroup;
        [SerializeField] private CanvasGroup gaugeCanvasGroup;
        [SerializeField] private BuildingPopupWorkerGauge buildingPopupWorkerGauge;

        [SerializeField] private StudentEffectDataDisplayGroup studentEffectDataDisplayGroup;

        /// <summary>
        /// Null when the current villager slot is not a BuildingSlot; the null-conditional reads in
        /// Refresh cover that case.
        /// </summary>
        public BuildingSlot BuildingSlot => VillagerSlot as BuildingSlot;
        private VillagerWorkAbilityPortrait VillagerWorkAbilityPortrait => VillagerPortraitPanel as VillagerWorkAbilityPortrait;

        /// <summary>
        /// Accepts a drop only when the base checks pass, the target slot allows replacement, and
        /// the dropped villager either works nowhere or may leave its current building slot freely.
        /// </summary>
        public override bool CanDrop(Villager.Villager droppedVillager)
            => base.CanDrop(droppedVillager)
               && BuildingSlot.CanReplace()
               && (droppedVillager.BuildingSlot == null || droppedVillager.BuildingSlot.CanFreelyQuit());

        public override void ChangeVillagerSlot(VillagerSlot newSlot)
        {
            // Assigning the same slot again returns early, so the gauge handler is not subscribed
            // a second time.
            if (newSlot == VillagerSlot)
            {
                return;
            }

            // This runs before base.ChangeVillagerSlot, while BuildingSlot still reads the old
            // slot; after the base call the old slot could no longer be reached to unsubscribe.
            if (BuildingSlot != null)
            {
                BuildingSlot.OnGaugeCompleted -= VillagerWorkAbilityPortrait.StarsPanel.RefreshStars;
            }

            if (newSlot is BuildingSlot buildingSlot)
            {
                buildingSlot.OnGaugeCompleted += VillagerWorkAbilityPortrait.StarsPanel.RefreshStars;
            }

            buildingPopupWorkerGauge.ChangeBuildingSlot(newSlot as BuildingSlot);
            studentEffectDataDisplayGroup?.ChangeBuildingSlot(newSlot as BuildingSlot);
            base.ChangeVillagerSlot(newSlot);
        }

        public override bool DropVillager(Villager.Villager droppedVillager)
        {
            if (!CanDrop(droppedVillager))
            {
                return false;
            }

            BuildingSlot.ChangeVillager(droppedVillager);
            Refresh();

            return true;
        }
        
        public void OnPointerEnter()
        {
        }

        public void OnPointerExit()
        {
        }

        public override void Refresh()
        {
            // Set before base.Refresh so the work-ability portrait refers to the current slot's
            // building, or to null when no building slot is shown.
            VillagerWorkAbilityPortrait.Building = BuildingSlot?.Building;
            
            base.Refresh();

            // The gauge is shown only while a villager occupies the slot, but its time is
            // refreshed in both cases.
            gaugeCanvasGroup.ChangeDisplay(BuildingSlot?.Villager != null);
            buildingPopupWorkerGauge.RefreshGaugeTime();

            if (BuildingSlot?.Villager != null)
            {
                bottomFilledPanelsCanvasGroup.ChangeDisplay(true);
                bottomEmptyPanelsCanvasGroup.ChangeDisplay(false);
                intelligenceDisplay?.ChangeLinkedStat(VillagerSlot.Villager.StatsOwner);
                intelligenceDisplay?.Refresh();
                // Links the skill display to the villager's stat whose id matches the building's
                // primary skill, so the skill shown follows the building.
                skillDisplay?.ChangeLinkedStat(BuildingSlot.Villager.StatsOwner.GetStatById(BuildingSlot.Building.BuildingProfile.BuildingPrimarySkill.Id));
                skillDisplay?.Refresh();
                
                studentEffectDataDisplayGroup?.Refresh();
            }
            else
            {
                bottomFilledPanelsCanvasGroup.ChangeDisplay(false);
                bottomEmptyPanelsCanvasGroup.ChangeDisplay(true);
            }
        }
        
        /// <summary>
        /// Removes the handler added in ChangeVillagerSlot, so the building slot stops invoking
        /// this portrait's star refresh after the display is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (BuildingSlot != null)
            {
                BuildingSlot.OnGaugeCompleted -= VillagerWorkAbilityPortrait.StarsPanel.RefreshStars;
            }
        }
    }
}
