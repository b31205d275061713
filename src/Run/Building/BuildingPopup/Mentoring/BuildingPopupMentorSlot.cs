/*
 * Drives one mentor slot in a building popup. ChangeSlotIndex binds it to a building slot by
 * index, and Refresh redraws the portrait, name, intelligence stat, mentoring effects and
 * background sprite from that slot's state. Refresh returns early until a slot is bound, so
 * ChangeSlotIndex must come first. An unlocked slot is shown in one of four states: occupied;
 * vacated with a remembered last villager, which shows a dead or exiled panel; empty while an
 * active student waits, which shows missing-mentor feedback; or plainly empty. A villager-change
 * subscription added by ChangeSlotIndex and removed by Hide keeps the view in step with the slot.
 */
using DG.Tweening;
using Kingdom.Application.Localisation;
using Kingdom.Run.Building.BuildingPopup.EffectDataDisplay;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.BuildingPopup.Mentoring;
using Kingdom.Run.Building.BuildingPopup.Mentoring.Display;
using Kingdom.Run.Building.BuildingUpgrade;
using Kingdom.Run.Stat;
using Kingdom.Run.Stat.Display;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Identity.Portrait;
using Sirenix.OdinInspector;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Sirenix.Serialization;
using Framework;
using Kingdom.Application.Localisation.TextFormatting;
using System;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Building.Building_Popup.Mentoring;

namespace Kingdom.Run.Building.BuildingPopup.Mentoring
{
    /// <summary>
    /// Mirrors the state held by the linked BuildingSlot; the slot data is read here and written
    /// only when LastVillagerId is cleared.
    /// </summary>
    public class BuildingPopupMentorSlot : DynamicLocalizedMonoBehaviour
    {
        /// <summary>
        /// Its sprite is swapped among the five sprites below by Refresh, according to slot state,
        /// and by the pointer handlers for hover.
        /// </summary>
        [SerializeField]
        private Image slotBGImage;
        [SerializeField]
        private Sprite bgAliveMentor;
        /// <summary>
        /// Shown only while the pointer is over an occupied slot; OnPointerExit puts bgAliveMentor
        /// back.
        /// </summary>
        [SerializeField]
        private Sprite bgAliveHoverMentor;
        [SerializeField]
        private Sprite bgDeadMentor;
        [SerializeField]
        private Sprite bgEmptyMentor;
        [SerializeField]
        private Sprite bgMissingMentor;
        [SerializeField]
        private TextMeshProUGUI workerNbText;
        [SerializeField]
        private TextMeshProUGUI workerNameText;
        [SerializeField]
        private VillagerWorkAbilityPortrait workerPortrait = null;
        /// <summary>
        /// Toggled together with blocksRaycasts, so a hidden portrait cannot catch clicks.
        /// </summary>
        [SerializeField]
        private CanvasGroup workerPortraitCanvasGroup = null;

        [SerializeField]
        private CanvasGroup deadMentorCanvasGroup = null;
        [SerializeField]
        private TextMeshProUGUI deadMentorText = null;

        [SerializeField]
        private StatValueDisplay workerIntelligenceDisplay;
        [SerializeField]
        private CanvasGroup workerIntelligenceCanvasGroup;

        [SerializeField]
        private MentoringEffectDataDisplayGroup mentoringEffectDataDisplayGroup;
        [SerializeField]
        private CanvasGroup mentoringEffectDataDisplayGroupCanvasGroup;

        /// <summary>
        /// Every use of this field is null-guarded, so the prefab may leave it unset.
        /// </summary>
        [SerializeField]
        private MentoringIntToRomanImageController mentoringIntToRomanImageController = null;

        /// <summary>
        /// Null-guarded at its only use, so it may be left unset.
        /// </summary>
        [SerializeField]
        private BuildingPopupMentorSlotBGTooltipClient buildingPopupMentorSlotBgTooltipClient;

        [SerializeField] 
        private GameObject missingMentorFeedback = null;

        /// <summary>
        /// Set by ChangeSlotIndex; Refresh also uses the same index into StudentSlotsGroups, so the
        /// two arrays are expected to line up.
        /// </summary>
        private Building buildingRef;
        private int buildingSlotIndex;
        /// <summary>
        /// Cached BuildingSlots[buildingSlotIndex]; this is the object whose event is subscribed,
        /// so it must be the one unsubscribed later.
        /// </summary>
        private BuildingSlot linkedBuildingSlot;

        /// <summary>
        /// Unsubscribing first means a hidden slot no longer refreshes itself when its villager
        /// changes.
        /// </summary>
        public void Hide()
        {
            RemoveDieExileListeners();
            workerPortrait.Hide();
        }

        public void Show() {
            workerPortrait.Show();
        }

        public void ChangeSlotIndex(Building building, int slotIndex)
        {
            buildingRef = building;
            buildingSlotIndex = slotIndex;
            // Must run before linkedBuildingSlot is replaced, or the previous slot's event would
            // keep calling VillagerChanged on this view.
            RemoveDieExileListeners();
            linkedBuildingSlot = buildingRef.BuildingSlots[buildingSlotIndex];
            // The subscription is added only when the slot currently holds a villager, so an empty
            // slot gets no change notification through this view.
            if (linkedBuildingSlot.Villager != null) {
                AddDieExileListeners();
            }

            mentoringEffectDataDisplayGroup?.ChangeBuilding(building);
            mentoringEffectDataDisplayGroup?.ChangeBuildingSlot(linkedBuildingSlot);
            // The cast yields null when the slot is not a WorkerSlot, and the controller receives
            // that null.
            mentoringIntToRomanImageController?.ChangeWorkerSlot(linkedBuildingSlot as WorkerSlot);

            if(mentoringIntToRomanImageController != null) {
                WorkerSlot workerSlot = linkedBuildingSlot as WorkerSlot;
                if(workerSlot != null) {
                    // The numeral is the slot's 1-based position in its building's slot array: the
                    // slot at index 2 shows III.
                    mentoringIntToRomanImageController.ToRoman(Array.IndexOf(workerSlot.Building.BuildingSlots, workerSlot) + 1);
                    mentoringIntToRomanImageController.gameObject.SetActive(workerSlot.Building.HasMentoring);
                } else {
                    mentoringIntToRomanImageController.gameObject.SetActive(false);
                }
            }

            buildingPopupMentorSlotBgTooltipClient?.SetMentorSlot(linkedBuildingSlot);
        }

        /// <summary>
        /// Clearing LastVillagerId forgets the departed mentor, so the following Refresh takes the
        /// empty branch and shows the empty or missing-mentor background instead of the dead panel.
        /// </summary>
        public void OnDeadVillagerButtonClick()
        {
            if (linkedBuildingSlot != null)
            {
                linkedBuildingSlot.LastVillagerId = string.Empty;
                Refresh();
            }
        }

        public void OnPointerEnter() {
            if(linkedBuildingSlot != null && linkedBuildingSlot.Villager != null) {
                slotBGImage.sprite = bgAliveHoverMentor;
            }
        }

        public void OnPointerExit() {
            if (linkedBuildingSlot != null && linkedBuildingSlot.Villager != null) {
                slotBGImage.sprite = bgAliveMentor;
            }
        }

        /// <summary>
        /// A locked slot is left exactly as last drawn; the parent group hides it with its own
        /// locked panel.
        /// </summary>
        public void Refresh()
        {
            if (linkedBuildingSlot == null)
            {
                return;
            }

            if (!linkedBuildingSlot.IsLocked)
            {
                // This table is indexed by the zero-based slot index, so it needs an entry for
                // every slot a building can have.
                workerNbText.text = BuildingPopupWorkerSlot.Constants.RomanNumbers[buildingSlotIndex];
                // The villager may be null here; the last-villager branch below replaces it with
                // the historical villager.
                workerPortrait.ChangeVillager(linkedBuildingSlot.Villager);
                workerPortrait.Building = buildingRef;
                workerPortrait.Refresh();
                SetDeadMentorPanelVisible(false);

                mentoringIntToRomanImageController?.Refresh();

                // The feedback appears when the matching student group has an active student but
                // no mentor sits in the slot.
                missingMentorFeedback.SetActive(buildingRef.StudentSlotsGroups[buildingSlotIndex].HasActiveStudent && linkedBuildingSlot.Villager == null);

                if (linkedBuildingSlot.Villager != null)
                {
                    slotBGImage.sprite = bgAliveMentor;

                    workerNameText.text = linkedBuildingSlot.Villager.Identity.FirstName;
                    workerIntelligenceDisplay.ChangeLinkedStat(linkedBuildingSlot.Villager.StatsOwner);
                    workerIntelligenceDisplay.Refresh();

                    workerPortraitCanvasGroup.ChangeDisplay(true);
                    workerPortraitCanvasGroup.blocksRaycasts = true;

                    workerNameText.enabled = true;
                    workerIntelligenceCanvasGroup.ChangeDisplay(true);

                    SetDeadMentorPanelVisible(false);

                    mentoringEffectDataDisplayGroupCanvasGroup.ChangeDisplay(true);
                    mentoringEffectDataDisplayGroup.Refresh();
                }
                else
                {
                    workerIntelligenceCanvasGroup.ChangeDisplay(false);

                    mentoringEffectDataDisplayGroupCanvasGroup.ChangeDisplay(false);

                    // A non-empty LastVillagerId means someone used to hold this slot, and it is
                    // now shown as vacated rather than empty.
                    if (linkedBuildingSlot.LastVillagerId != string.Empty)
                    {
                        workerPortraitCanvasGroup.ChangeDisplay(true);
                        workerPortraitCanvasGroup.blocksRaycasts = true;

                        workerNameText.enabled = true;

                        // The departed villager is looked up by id in the town's history; a miss
                        // takes the warning branch and leaves the panel hidden.
                        Villager.Villager villager = TownManager.Instance.VillagerOwner.VillagersHistory.Find(aVillager => aVillager.Id == linkedBuildingSlot.LastVillagerId);

                        if (villager != null)
                        {
                            workerPortrait.ChangeVillager(villager);
                            workerPortrait.Building = buildingRef;
                            workerPortrait.Refresh();
                            // The panel's text is filled by the RefreshText call a few lines
                            // below.
                            SetDeadMentorPanelVisible(true);

                            if (villager.IsDead)
                            {
                                slotBGImage.sprite = bgDeadMentor;
                            }
                            else
                            {
                                slotBGImage.sprite = bgDeadMentor;
                            }
                            workerNameText.text = villager.Identity.FirstName;

                            RefreshText();
                        }
                        else
                        {
                            TownManager.Instance.LogWarning($"Villager with id {linkedBuildingSlot.LastVillagerId} not found in village's history !");
                        }
                    }
                    else
                    {
                        // With no remembered villager, the background distinguishes a student
                        // waiting for a mentor from a slot nobody needs.
                        if(buildingRef.StudentSlotsGroups[buildingSlotIndex].HasActiveStudent) {
                            slotBGImage.sprite = bgMissingMentor;
                        } else {
                            slotBGImage.sprite = bgEmptyMentor;
                        }

                        workerPortraitCanvasGroup.ChangeDisplay(false);
                        workerPortraitCanvasGroup.blocksRaycasts = false;

                        workerNameText.enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Adding the handler twice would make each change trigger two refreshes, so this call is
        /// paired with RemoveDieExileListeners.
        /// </summary>
        protected void AddDieExileListeners()
        {
            if (linkedBuildingSlot != null)
            {
                linkedBuildingSlot.OnVillagerChanged += VillagerChanged;
            }
        }

        /// <summary>
        /// It uses the same condition as Refresh's vacated branch, so the text is only written when
        /// the dead or exiled panel can be visible.
        /// </summary>
        protected override void RefreshText()
        {
            if (linkedBuildingSlot == null)
            {
                return;
            }

            if (!linkedBuildingSlot.IsLocked && linkedBuildingSlot.Villager == null && linkedBuildingSlot.LastVillagerId != string.Empty)
            {
                Villager.Villager deadMentor =
                    TownManager.Instance.VillagerOwner.VillagersHistory.Find(aVillager =>
                        aVillager.Id == linkedBuildingSlot.LastVillagerId);
                if (deadMentor != null)
                {
                    // Any villager found in history who is not dead is treated as exiled.
                    if (deadMentor.IsDead)
                    {
                        deadMentorText.text = Localizer.Get("MentorSlot_Dead");
                    }
                    else
                    {
                        deadMentorText.text = Localizer.Get("MentorSlot_Exiled");
                    }

                    // The localized template is then formatted with the villager as context, for
                    // example to insert their name.
                    deadMentorText.text = TextFormattingManager.Instance.Format(deadMentorText.text, deadMentor);
                }
            }
        }

        protected void RemoveDieExileListeners()
        {
            if (linkedBuildingSlot != null)
            {
                linkedBuildingSlot.OnVillagerChanged -= VillagerChanged;
            }
        }

        /// <summary>
        /// The new villager passed in is ignored; Refresh reads everything again from the slot.
        /// </summary>
        protected void VillagerChanged(Villager.Villager newVillager)
        {
            Refresh();
        }

        protected void SetDeadMentorPanelVisible(bool isVisible)
        {
            deadMentorCanvasGroup.ChangeDisplay(isVisible);
        }
    }
}
