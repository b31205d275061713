/*
 * Lets the player step through a fixed list of run durations in the main menu and writes each new
 * choice into the main-menu run settings. The list comes from an inspector-assigned item set. The
 * starting index is found by matching the current run duration's Id in that set. The shown label
 * is the localized name of the item at the current index.
 */
using UnityEngine;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using Kingdom.Application.RunSettings;
using Kingdom.Application.Generic.SelectIndexPanel;

namespace Kingdom.Menu.MainMenu
{
    public class RunSettingsDurationPanel : SelectIndexPanel
    {
        [SerializeField] private RunDurationSettingsItems availableDurationItems;   // Assigned by inspector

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
                RunDurationSettings newDurationSettings = null;
                // An index at or past the item count stores nothing, rather than reading outside
                // the array.
                if (newIndex < AvailableItemsNb)
                {
                    newDurationSettings = availableDurationItems.Items[newIndex];
                }

                if (newDurationSettings != null)
                {
                    TPSingleton<RunSettingsManager>.Instance.MainMenuRunSettings.ChangeRunDuration(newDurationSettings);
                }
            }
        }
        protected override TPLib.UI.Tooltips.TooltipClassInterface.ITooltipClient GetItemTooltipClient(int itemIndex)
        {
            if (itemIndex < AvailableItemsNb)
            {
                return availableDurationItems.Items[itemIndex];
            }

            return null;
        }
        protected override int InitAvailableItemsNb()
        {
            return availableDurationItems.Items.Length;
        }
        protected override int InitStartingItemIndex()
        {
            // Starts from RunSettings, not MainMenuRunSettings. The duration is resolved through
            // GetItem by its Id before IndexOf, so the match goes through the set's own entry. An
            // unset duration, or an Id not in the set, falls back to index 0.
            RunDurationSettings runDuration = TPSingleton<RunSettingsManager>.Instance.RunSettings.RunDuration;
            if (runDuration != null)
            {
                int itemIndex = System.Array.IndexOf(availableDurationItems.Items, availableDurationItems.GetItem(runDuration.Id));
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

            // -1 means nothing is selected; the label then keeps whatever base.RefreshText left in
            // it.
            if (CurrentItemIndex != -1)
            {
                RunDurationSettings itemDuration = null;
                if (CurrentItemIndex < AvailableItemsNb)
                {
                    itemDuration = availableDurationItems.Items[CurrentItemIndex];
                }

                if (itemDuration != null)
                {
                    SelectedItemText.text = Localizer.Get(itemDuration.NameLocaKey);
                }
            }
        }
        //---------------------------------------
    }
}
