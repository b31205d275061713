/*
 * Draws one system's difficulty selector inside the main-menu run settings popup. Each change is
 * written to the main-menu run settings for refSystem. The box also keeps a selected state, which
 * it announces through OnIsSelectedChanged. A box whose difficulty is missing or is the classic
 * difficulty cannot be selected, gets a disabled background and does not scale on hover. When
 * CanSetPresetCustomized is on, every difficulty change also moves the popup's preset panel to the
 * customized preset.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.Localization.Fonts;
using TPLib.UI.Tooltips;
using Kingdom.Application.Generic.SelectIndexPanel;
using Kingdom.Application.RunSettings;
using Kingdom.Application.Generic;

namespace Kingdom.Menu.MainMenu
{
    public class RunSettingsSystemBox : SelectIndexPanel, IPointerEnterHandler, IPointerExitHandler
    {
        // ---------- Properties ----------
        public bool CanBeSelected
        {
            // The classic difficulty is compared by Id with the SettingsLinker entry. A box locked
            // on classic, or with no difficulty at its current index, is never selectable.
            get
            {
                RunDifficultySettings itemDifficulty = GetCurrentDifficulty();
                if (itemDifficulty == null || itemDifficulty.Id == TPSingleton<SettingsLinker>.Instance.RunAllSettingsItems.ClassicDifficulty.Id)
                {
                    return false;
                }
                return true;
            }
        }
        public bool CanSetPresetCustomized { get; protected set; }
        public bool IsSelected { get; protected set; }
        public MainMenuRunSettingsPopup LinkedMainMenuSettingsPopup { get; set; }
        public RunSystemSettings RefSystem
        {
            get { return refSystem; }
        }
        //-----------------------------
        public event Action<RunSettingsSystemBox, bool> OnIsSelectedChanged = delegate { };

        [SerializeField] private Image backgroundImg;
        [SerializeField] private Button backgroundButton;
        [SerializeField] private RectTransform backgroundRectTransform;
        [SerializeField] private Sprite backgroundDefaultSprite;
        [SerializeField] private Sprite backgroundSelectedSprite;
        [SerializeField] private Sprite backgroundSelectedDisabledSprite;

        [SerializeField] private Image difficultyIconImg;
        [SerializeField] private Image selectedArrowImg;
        [SerializeField] private TextMeshProUGUI systemTitleText;

        [SerializeField] private LocalizedFont[] localizedFonts;

        [SerializeField] private RunSystemSettings refSystem;
        [SerializeField] private RunDifficultySettingsItems availableDifficultyItems;   // Assigned by inspector

        /// <summary>
        /// With these defaults the background grows by 2% in x and y over 0.3 seconds; z stays 1.
        /// </summary>
        [SerializeField] private Vector3 backgroundHoverScale = new Vector3(1.02f, 1.02f, 1f);
        [SerializeField] private float backgroundTweenDuration = 0.3f;
        [SerializeField] private Ease backgroundHoverEasing = Ease.OutQuad;
        /// <summary>
        /// Holds the running hover tween so a later enter or exit can kill it; it is cleared when
        /// the tween completes.
        /// </summary>
        private Tweener backgroundScaleTween;
        //-------------------------------------


        public void ChangeCanSetPresetCustomized(bool canSetPreset)
        {
            CanSetPresetCustomized = canSetPreset;
        }

        public void ChangeSelectedDifficulty(RunDifficultySettings newDifficultySettings)
        {
            if (newDifficultySettings == null)
            {
                return;
            }

            // The entry is resolved by Id; an Id not in the set leaves the current index as it is.
            int itemIndex = Array.IndexOf(availableDifficultyItems.Items, availableDifficultyItems.GetItem(newDifficultySettings.Id));
            if (itemIndex != -1 && itemIndex < AvailableItemsNb)
            {
                ChangeSelectedItemIndex(itemIndex);
            }
        }

        public RunDifficultySettings GetCurrentDifficulty()
        {
            RunDifficultySettings itemDifficulty = null;

            // An index at or past the item count yields null, which CanBeSelected and Refresh
            // treat as no difficulty.
            if (CurrentItemIndex < AvailableItemsNb)
            {
                itemDifficulty = availableDifficultyItems.Items[CurrentItemIndex];
            }

            return itemDifficulty;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The previous tween is killed first, so a half-finished one cannot fight the new one.
            KillBackgroundScaleTween();

            if (CanBeSelected && !IsSelected)
            {
                // Only selectable boxes that are not yet selected grow. The scale stays where the
                // tween ends until the pointer exits.
                backgroundScaleTween = backgroundRectTransform
                    .DOScale(backgroundHoverScale, backgroundTweenDuration)
                    .SetEase(backgroundHoverEasing)
                    .OnComplete(OnBackgroundScaleUpComplete);
            }
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            KillBackgroundScaleTween();

            // The scale snaps back on every exit, because the tween is killed without completing.
            backgroundRectTransform.localScale = Vector3.one;
        }

        public void OnSystemButtonClick()
        {
            // Clicks on a classic-locked box, or on one without a difficulty, are ignored; a click
            // never deselects.
            if (!CanBeSelected)
            {
                return;
            }

            SetSystemSelected(newSelected: true);
        }

        public void SelectStartingItem()
        {
            ChangeSelectedItemIndex(StartingItemIndex);
        }

        /// <summary>
        /// Refreshes and raises OnIsSelectedChanged only on a real change.
        /// forceTriggerIsSelectedChanged re-raises the event with the unchanged state. With
        /// mustRefresh set to false, sprites and the arrow are left as they are.
        /// </summary>
        public void SetSystemSelected(bool newSelected, bool mustRefresh = true, bool forceTriggerIsSelectedChanged = false)
        {
            if (IsSelected != newSelected)
            {
                IsSelected = newSelected;

                if (mustRefresh)
                {
                    Refresh();
                }

                OnIsSelectedChanged(this, IsSelected);
            }
            else if (forceTriggerIsSelectedChanged)
            {
                OnIsSelectedChanged(this, IsSelected);
            }
        }

        public void TransmitSimpleFontLocalizedParent(SimpleFontLocalizedParent simpleFontLocalizedParent)
        {
            // Hands each of this box's LocalizedFont entries to the given parent through AddChild;
            // a null or empty array adds nothing.
            if (localizedFonts != null && localizedFonts.Length > 0)
            {
                for (int i = 0; i < localizedFonts.Length; i++)
                {
                    simpleFontLocalizedParent.AddChild(localizedFonts[i]);
                }
            }
        }

        // ---------- SelectIndexPanel ----------
        protected override void CheckChoiceIndexChanged(int newIndex)
        {
            // Without a RunSettingsManager nothing is stored and the selected state is left alone,
            // but the base step and the customized preset switch still run.
            if (TPSingleton<RunSettingsManager>.Exist())
            {
                RunDifficultySettings newDifficultySettings = null;
                if (newIndex < AvailableItemsNb)
                {
                    newDifficultySettings = availableDifficultyItems.Items[newIndex];
                }

                if (newDifficultySettings != null)
                {
                    TPSingleton<RunSettingsManager>.Instance.MainMenuRunSettings.ChangeSystemDifficulty(refSystem, newDifficultySettings);
                }

                // Fix the selected state if the index is the same as before due to classic locked difficulty
                if (CanBeSelected)
                {
                    // Forcing the event lets listeners hear of the selection even when the box was
                    // already selected.
                    SetSystemSelected(true, mustRefresh: false, forceTriggerIsSelectedChanged: true);
                }
                else
                {
                    // Without forcing, a box that was already unselected raises nothing.
                    SetSystemSelected(false, mustRefresh: false);
                }
            }

            base.CheckChoiceIndexChanged(newIndex);

            // On a box allowed to customize, any difficulty change moves the popup's preset
            // selector to the customized preset, through that panel's ChangeSelectedPreset.
            if (CanSetPresetCustomized && LinkedMainMenuSettingsPopup != null)
            {
                LinkedMainMenuSettingsPopup.RunPresetPanel.ChangeSelectedPreset(TPSingleton<SettingsLinker>.Instance.RunAllSettingsItems.CustomizedPreset);
            }
        }
        protected override TPLib.UI.Tooltips.TooltipClassInterface.ITooltipClient GetItemTooltipClient(int itemIndex)
        {
            if (itemIndex < AvailableItemsNb)
            {
                return availableDifficultyItems.Items[itemIndex];
            }

            return null;
        }
        protected override int InitAvailableItemsNb()
        {
            return availableDifficultyItems.Items.Length;
        }
        protected override int InitStartingItemIndex()
        {
            // The starting difficulty is the one stored for refSystem in RunSettings. An unset
            // difficulty, or one not in this box's set, gives index 0.
            RunDifficultySettings systemDifficulty = TPSingleton<RunSettingsManager>.Instance.RunSettings.GetSystemDifficulty(refSystem);
            if (systemDifficulty != null)
            {
                int itemIndex = Array.IndexOf(availableDifficultyItems.Items, availableDifficultyItems.GetItem(systemDifficulty.Id));
                if (itemIndex != -1 && itemIndex < AvailableItemsNb)
                {
                    return itemIndex;
                }
            }

            return 0;
        }
        protected override void Refresh()
        {
            base.Refresh();

            RunDifficultySettings currentDifficulty = GetCurrentDifficulty();
            if (currentDifficulty != null)
            {
                // The button is disabled exactly when the current difficulty is classic. A null
                // difficulty leaves both the button and the sprite untouched.
                backgroundButton.interactable = currentDifficulty.Id != TPSingleton<SettingsLinker>.Instance.RunAllSettingsItems.ClassicDifficulty.Id;
                if (currentDifficulty.Id == TPSingleton<SettingsLinker>.Instance.RunAllSettingsItems.ClassicDifficulty.Id)
                {
                    backgroundImg.sprite = backgroundSelectedDisabledSprite;
                }
                else
                {
                    backgroundImg.sprite = IsSelected ? backgroundSelectedSprite : backgroundDefaultSprite;
                }
            }

            selectedArrowImg.gameObject.SetActive(IsSelected);
        }
        protected override void RefreshText()
        {
            base.RefreshText();

            if (refSystem != null)
            {
                systemTitleText.text = Localizer.Get(refSystem.NameLocaKey);
            }

            if (CurrentItemIndex != -1)
            {
                RunDifficultySettings itemDifficulty = null;
                if (CurrentItemIndex < AvailableItemsNb)
                {
                    itemDifficulty = availableDifficultyItems.Items[CurrentItemIndex];
                }

                if (itemDifficulty != null)
                {
                    // Unlike the other panels, the label takes the difficulty's ready-made colored
                    // localized name instead of calling Localizer.Get.
                    SelectedItemText.text = itemDifficulty.NameWithColorLocalized;

                    // Icon
                    if (itemDifficulty.IconSprite != null)
                    {
                        difficultyIconImg.gameObject.SetActive(true);
                        difficultyIconImg.sprite = itemDifficulty.IconSprite;
                    }
                    else
                    {
                        difficultyIconImg.gameObject.SetActive(false);
                    }
                }
            }
        }
        //---------------------------------------

        private void KillBackgroundScaleTween()
        {
            if (backgroundScaleTween == null)
            {
                return;
            }

            // complete false stops the tween where it is; OnPointerExit then sets the scale
            // itself.
            backgroundScaleTween.Kill(complete: false);
            backgroundScaleTween = null;
        }

        private void OnBackgroundScaleUpComplete()
        {
            backgroundScaleTween = null;
        }
    }
}
