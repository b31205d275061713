/*
 * Runs the popup card for one building slot, built on the unlockable villager slot display.
 * ChangeVillagerSlot moves three kinds of subscriptions to the new slot: gauge completion to the
 * portrait's stars, worker resource production to the resource event, and student-slot lock
 * changes to the mentoring feedback. It then passes the slot to each child display (gauge, effect
 * groups, service, villager effect, mentoring, ambiance) before calling the base. Refresh redraws
 * the lock background, the illegal-slot villager count and the gauge visibility, then refreshes
 * the children. Drag-and-drop and the remove button only go ahead when the current villager may
 * leave and the slot can be replaced.
 */
namespace Kingdom.Run.Building.BuildingPopup {
    using Kingdom.Application.Generic;
    using Kingdom.Run.Building.BuildingPopup.Mentoring.Display;
    using Kingdom.Run.Resource;
    using System;
    using TMPro;
    using TPLib;
    using UnityEngine;
    using UnityEngine.UI;

    public class BuildingPopupWorkerSlot : Run.Villager.Slot.UnlockableSlotDisplay {
        public static class Constants {
            public static readonly string[] RomanNumbers = new string[] {
                "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X", "XI", "XII", "XIII", "XIV", "XV"
            };
        } // class Constants

        /// <summary>
        /// Null whenever the underlying villager slot is not a BuildingSlot.
        /// </summary>
        public BuildingSlot BuildingSlot {
            get {
                return VillagerSlot as BuildingSlot;
            }
        }

        [SerializeField] protected Canvas villagersNeededCanvas;
        [SerializeField] protected TextMeshProUGUI villagersNeededText;
        [SerializeField] protected CanvasGroup gaugeCanvasGroup;
        [SerializeField] protected BuildingPopupWorkerGauge buildingPopupWorkerGauge;
        [SerializeField] protected EffectDataDisplay.ConditionEffectDataDisplayGroup conditionEffectDataDisplayGroup;
        [SerializeField] protected EffectDataDisplay.ProductionEffectDataDisplayGroup productionEffectDataDisplayGroup;
        [SerializeField] protected WorkerSlotServiceDisplay workerSlotServiceDisplay;
        [SerializeField] protected RectTransform unlockSlotTransform;
        [SerializeField] protected Image unlockSlotBGImage; // https://docs.unity3d.com/ScriptReference/UI.Image.html
        [SerializeField] protected Sprite unlockSlotBGNormal;
        [SerializeField] protected Sprite unlockSlotBGService;
        [SerializeField] protected Sprite unlockIllicitSlotBGService;
        [SerializeField] protected Sprite unlockSlotBGMentoring;
        [SerializeField] protected Sprite unlockSlotBGServiceWithMentoring;
        [SerializeField] protected Sprite unlockIllicitSlotBGServiceWithMentoring;
        [SerializeField] protected TextMeshProUGUI workerNbText;
        [SerializeField] protected WorkerSlotVillagerEffectDisplay workerSlotVillagerEffectDisplay;
        [SerializeField] protected BuildingSlotPopupMentoringFeedbacks buildingSlotPopupMentoringFeedbacks;
        [SerializeField] protected BuildingWorkerAmbianceDisplay buildingWorkerAmbianceDisplay;
        /// <summary>
        /// Refresh puts one of the three lock sprites below into lockSlotBGImage while the slot is
        /// locked.
        /// </summary>
        [SerializeField] protected RectTransform lockSlotTransform;
        [SerializeField] protected Image lockSlotBGImage; // https://docs.unity3d.com/ScriptReference/UI.Image.html
        [SerializeField] protected Sprite lockSlotBGNormal;
        [SerializeField] protected Sprite lockSlotBGIllegal;
        [SerializeField] protected Sprite lockSlotBGMentoring;
        [SerializeField] protected RectTransform lockImageRectTransform;

        #region VillagerWorkAbilityPortrait

        /// <summary>
        /// Members that use this property dereference it directly, so they expect the portrait
        /// panel to be of this type.
        /// </summary>
        private Run.Villager.Identity.Portrait.VillagerWorkAbilityPortrait VillagerWorkAbilityPortrait {
            get {
                return VillagerPortraitPanel as Run.Villager.Identity.Portrait.VillagerWorkAbilityPortrait;
            }
        }

        #endregion // VillagerWorkAbilityPortrait

        #region DroppableObject

        /// <summary>
        /// A drop needs the base check to pass, and the villager must be either unassigned or free
        /// to quit its current slot. The target slot's CanReplace then gives the final answer.
        /// </summary>
        public override bool CanDrop(Villager.Villager droppedVillager) {
            if (base.CanDrop(droppedVillager)) {
                if ((droppedVillager.BuildingSlot == null || droppedVillager.BuildingSlot.CanFreelyQuit())) {
                    return BuildingSlot.CanReplace();
                }
            }

            return false;
        } // CanDrop()

        #endregion // DroppableObject

        /// <summary>
        /// Returning early for the same slot keeps handlers from being doubled. The old slot is
        /// reached through BuildingSlot, which reads VillagerSlot, while the new one is handled
        /// through newBuildingSlot. The base call comes last, after the child displays have been
        /// given the new slot.
        /// </summary>
        public override void ChangeVillagerSlot(Run.Villager.Slot.VillagerSlot newSlot) {
            if (newSlot == VillagerSlot) {
                return;
            }

            if (BuildingSlot != null) {
                BuildingSlot.OnGaugeCompleted -= VillagerWorkAbilityPortrait.StarsPanel.RefreshStars;

                if (BuildingSlot.Building.BuildingEffects.HasProdEffects && BuildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect != null) {
                    BuildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.OnWorkerResourcesProduced -= TriggerResourceProduceEvent;
                }

                if (BuildingSlot.Building.HasMentoring) {
                    foreach (var studentSlot in BuildingSlot.Building.GetStudentSlotGroup(BuildingSlot).StudentSlots) {
                        studentSlot.OnLockedChanged -= RefreshMentoring;
                    }
                }
            }

            var newBuildingSlot = newSlot as BuildingSlot;
            if (newBuildingSlot != null) {
                newBuildingSlot.OnGaugeCompleted += VillagerWorkAbilityPortrait.StarsPanel.RefreshStars;

                if (newBuildingSlot.Building.BuildingEffects.HasProdEffects && newBuildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect != null) {
                    newBuildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.OnWorkerResourcesProduced += TriggerResourceProduceEvent;
                }

                if (newBuildingSlot.Building.HasMentoring) {
                    foreach (var studentSlot in newBuildingSlot.Building.GetStudentSlotGroup(newBuildingSlot).StudentSlots) {
                        studentSlot.OnLockedChanged += RefreshMentoring;
                    }
                }
            }

            buildingPopupWorkerGauge.ChangeBuildingSlot(newBuildingSlot);
            conditionEffectDataDisplayGroup?.ChangeBuildingSlot(newBuildingSlot);
            productionEffectDataDisplayGroup?.ChangeBuildingSlot(newBuildingSlot);
            // Gives the service display the first production effect that implements
            // ICanAffectService. Array.Find yields null when none matches, and null is also used
            // when there is no slot or no production effect.
            workerSlotServiceDisplay?.ChangeServiceAmount((newBuildingSlot != null && newBuildingSlot.Building.BuildingEffects.HasProdEffects ? Array.Find(newBuildingSlot.Building.BuildingEffects.ProductionsEffects.Effects, effect => effect is Run.Building.BuildingProduction.ICanAffectService) : null) as Run.Building.BuildingProduction.ICanAffectService);
            workerSlotServiceDisplay?.ChangeWorkerSlot(newBuildingSlot as Run.Building.BuildingProduction.WorkerSlot);
            // Unlike most children, this display and the gauge are called without a null check, so
            // both must be assigned.
            workerSlotVillagerEffectDisplay.ChangeWorkerSlot(newBuildingSlot as Run.Building.BuildingProduction.WorkerSlot);
            buildingSlotPopupMentoringFeedbacks?.ChangeWorkerSlot(newBuildingSlot as Run.Building.BuildingProduction.WorkerSlot);
            buildingWorkerAmbianceDisplay?.ChangeWorkerSlot(newBuildingSlot as Run.Building.BuildingProduction.WorkerSlot);

            base.ChangeVillagerSlot(newSlot);
        } // ChangeVillagerSlot()

        /// <summary>
        /// Re-checks CanDrop, so a refused drop returns false and changes nothing. On success the
        /// villager is assigned and the card is redrawn.
        /// </summary>
        public override bool DropVillager(Villager.Villager droppedVillager) {
            if (!CanDrop(droppedVillager)) {
                return false;
            }

            BuildingSlot.ChangeVillager(droppedVillager);
            Refresh();

            return true;
        } // DropVillager()


        /// <summary>
        /// Update this portrait textures
        /// </summary>
        public override void Refresh() {
            // The portrait's building is set before the base redraw runs; it becomes null when
            // there is no slot.
            VillagerWorkAbilityPortrait.Building = BuildingSlot?.Building;

            base.Refresh();

            Run.Building.BuildingIllegal.BuildingIllegalSlot buildingIllegalSlot = BuildingSlot as Run.Building.BuildingIllegal.BuildingIllegalSlot;

            // True when any production effect boosts one or several services. For a locked slot
            // this choice selects lockSlotBGIllegal first, then the mentoring sprite, then the
            // normal one.
            bool isBulidingServiceBoost = BuildingSlot.Building.BuildingEffects.HasProdEffects && Array.Find(BuildingSlot.Building.BuildingEffects.ProductionsEffects.Effects,
                effect => effect is Run.Building.BuildingProduction.AffectServiceBuildingEffect || effect is Run.Building.BuildingProduction.AffectSeveralServicesBuildingEffect) != null;

            if (BuildingSlot.IsLocked) {
                lockSlotBGImage.sprite = isBulidingServiceBoost ? lockSlotBGIllegal : BuildingSlot.Building.HasMentoring ? lockSlotBGMentoring : lockSlotBGNormal;
            }

            // The villager count is shown only for an illegal slot that still needs at least one
            // villager. Both UI references are optional, and the text is only written while the
            // count is shown.
            bool hasVillagersNeeded = buildingIllegalSlot != null && buildingIllegalSlot.VillagersNeeded > 0;

            if (villagersNeededCanvas != null && villagersNeededText != null) {
                villagersNeededCanvas.enabled = hasVillagersNeeded;
                if (hasVillagersNeeded) {
                    villagersNeededText.text = buildingIllegalSlot.VillagersNeeded.ToString();
                }
            }

            // Alpha 0 hides the gauge without deactivating it, so its event handlers keep running.
            // It shows only when a villager is present and the building has production effects.
            gaugeCanvasGroup.alpha = BuildingSlot.Villager != null && BuildingSlot.Building.BuildingEffects.HasProdEffects ? 1 : 0;
            buildingPopupWorkerGauge.RefreshGaugeTime();
            buildingPopupWorkerGauge.RefreshGaugeState();

            conditionEffectDataDisplayGroup?.Refresh();
            productionEffectDataDisplayGroup?.Refresh();
            workerSlotServiceDisplay?.Refresh();
            buildingSlotPopupMentoringFeedbacks?.Refresh();
            buildingWorkerAmbianceDisplay?.Refresh();
        } // Refresh()

        #region VillagerSlot

        /// <summary>
        /// The click is ignored when the slot is empty or when its villager cannot freely quit.
        /// </summary>
        public override void OnRemoveVillagerClick() {
            if (BuildingSlot?.Villager == null || !BuildingSlot.CanFreelyQuit()) {
                return;
            }

            base.OnRemoveVillagerClick();
        } // OnRemoveVillagerClick()

        #endregion // VillagerSlot


        /// <summary>
        /// Nothing happens on a failed unlock. On success the event is raised, and a popup with
        /// mentoring redraws its second page for the linked building.
        /// </summary>
        public override void OnUnlockClick() {
            if (UnlockableVillagerSlot.TryUnlock()) {
                TriggerTryUnlockSucceedEvent(true);
                if (TPSingleton<UILinker>.Instance.BuildingPopup.HasMentoring) {
                    TPSingleton<UILinker>.Instance.BuildingPopup.Page2.Refresh(TPSingleton<UILinker>.Instance.BuildingPopup.LinkedBuilding);
                }
            }
        } // OnUnlockClick()

        /// <summary>
        /// Removes the same three kinds of handlers that ChangeVillagerSlot adds. The gauge
        /// detaches its own handlers in its own OnDestroy.
        /// </summary>
        private void OnDestroy() {
            if (BuildingSlot != null) {
                BuildingSlot.OnGaugeCompleted -= VillagerWorkAbilityPortrait.StarsPanel.RefreshStars;

                if (BuildingSlot.Building.BuildingEffects.HasProdEffects && BuildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect != null) {
                    BuildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.OnWorkerResourcesProduced -= TriggerResourceProduceEvent;
                }

                if (BuildingSlot.Building.HasMentoring) {
                    foreach (var studentSlot in BuildingSlot.Building.GetStudentSlotGroup(BuildingSlot).StudentSlots) {
                        studentSlot.OnLockedChanged -= RefreshMentoring;
                    }
                }
            }
        } // OnDestroy()

        /// <summary>
        /// Gives the mentoring feedback the same slot again so it redraws after a student slot's
        /// lock state changes.
        /// </summary>
        private void RefreshMentoring() {
            buildingSlotPopupMentoringFeedbacks?.ChangeWorkerSlot(BuildingSlot as Run.Building.BuildingProduction.WorkerSlot);
        } // RefreshMentoring()

        /// <summary>
        /// The produce event is raised for the whole building, so it is forwarded only when the
        /// producing worker is this slot's villager.
        /// </summary>
        private void TriggerResourceProduceEvent(Villager.Villager worker, ResourceAmount[] resourceAmounts) {
            if (worker == BuildingSlot?.Villager) {
                TriggerResourceChangedEvent(resourceAmounts);
            }
        } // TriggerResourceProduceEvent()
    } // class BuildingPopupWorkerSlot
} // namespace Kingdom.Run.Building.BuildingPopup
