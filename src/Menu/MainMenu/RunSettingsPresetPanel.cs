/*
 * Lets the player pick a run preset in the main menu and records it in the main-menu run settings.
 * When allowed, it also has the linked settings popup apply that preset's difficulties. Items come
 * from an inspector-assigned set, and the starting index is matched by Id against the current run
 * settings' preset. Other code can select a preset by object through ChangeSelectedPreset, as the
 * system boxes do when they switch to the customized preset.
 */
using System;
using UnityEngine;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using Kingdom.Application.RunSettings;
using Kingdom.Application.Generic.SelectIndexPanel;

namespace Kingdom.Menu.MainMenu
{
    public class RunSettingsPresetPanel : SelectIndexPanel
    {
        // ---------- Properties ----------
        public bool CanApplyPresetDifficulties { get; protected set; }
        //---------------------------------

        [SerializeField] private RunPresetSettingsItems availablePresetItems;
        [SerializeField] private MainMenuRunSettingsPopup mainMenuRunSettingsPopup;

        public void ChangeCanApplyPresetDifficulties(bool newCanApply)
        {
            CanApplyPresetDifficulties = newCanApply;
        }
        /// <summary>
        /// Selects a preset by object, resolved to the set's entry by Id. A null preset, or one not
        /// in the set, leaves the selection unchanged.
        /// </summary>
        public void ChangeSelectedPreset(RunPresetSettings newPresetSettings)
        {
            if (newPresetSettings == null)
            {
                return;
            }

            int itemIndex = Array.IndexOf(availablePresetItems.Items, availablePresetItems.GetItem(newPresetSettings.Id));
            if (itemIndex != -1 && itemIndex < AvailableItemsNb)
            {
                ChangeSelectedItemIndex(itemIndex);
            }
        }

        // ---------- SelectIndexPanel ----------
        public void SelectStartingItem()
        {
            ChangeSelectedItemIndex(StartingItemIndex);
        }

        protected override void CheckChoiceIndexChanged(int newIndex)
        {
            base.CheckChoiceIndexChanged(newIndex);

            if (TPSingleton<RunSettingsManager>.Exist())
            {
                RunPresetSettings runPreset = null;
                // An index at or past the item count stores nothing and applies nothing.
                if (newIndex < AvailableItemsNb)
                {
                    runPreset = availablePresetItems.Items[newIndex];
                }

                if (runPreset != null)
                {
                    TPSingleton<RunSettingsManager>.Instance.MainMenuRunSettings.ChangeRunPreset(runPreset);

                    // When this is off, only the preset choice is stored, and the popup is not
                    // asked to apply the preset's difficulties.
                    if (CanApplyPresetDifficulties)
                    {
                        mainMenuRunSettingsPopup.AppplyPresetDifficulties(runPreset);
                    }
                }
            }
        }
        protected override TPLib.UI.Tooltips.TooltipClassInterface.ITooltipClient GetItemTooltipClient(int itemIndex)
        {
            if (itemIndex < AvailableItemsNb)
            {
                return availablePresetItems.Items[itemIndex];
            }

            return null;
        }
        protected override int InitAvailableItemsNb()
        {
            return availablePresetItems.Items.Length;
        }
        protected override int InitStartingItemIndex()
        {
            // Starts from the preset stored in RunSettings; an unset or unknown preset gives index
            // 0.
            RunPresetSettings itemPresetSettings = TPSingleton<RunSettingsManager>.Instance.RunSettings.RunPreset;
            if (itemPresetSettings != null)
            {
                int itemIndex = Array.IndexOf(availablePresetItems.Items, availablePresetItems.GetItem(itemPresetSettings.Id));
                if (itemIndex != -1 && itemIndex < AvailableItemsNb)
                {
                    return itemIndex;
                }
            }

            return 0;
        }
        protected override void RefreshText()
        {
            base.RefreshText();

            // The label is replaced only when an index is selected and it holds a preset within
            // range.
            if (CurrentItemIndex != -1)
            {
                RunPresetSettings itemPresetSettings = null;
                if (CurrentItemIndex < AvailableItemsNb)
                {
                    itemPresetSettings = availablePresetItems.Items[CurrentItemIndex];
                }

                if (itemPresetSettings != null)
                {
                    SelectedItemText.text = Localizer.Get(itemPresetSettings.NameLocaKey);
                }
            }
        }
        //---------------------------------------
    }
}
