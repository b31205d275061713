/*
 * Shows a month and year label for a journal entry. The label is rebuilt only when a different
 * entry is assigned or when the localization refreshes.
 */
using Kingdom.Application.Localisation;

using TMPro;
using UnityEngine;
using TPLib.Localization;

namespace Kingdom.Run.Town.TownJournal.TownJournalHUD
{
    public class TownJournalHUDEntrySeparator : DynamicLocalizedMonoBehaviour
    {
        [SerializeField] TextMeshProUGUI timeText;

        TownJournalEntry entryData;

        #region API
        public void ChangeEntry(TownJournalEntry journalEntryData)
        {
            // Passing the same entry again does not rebuild the label.
            if (entryData != journalEntryData)
            {
                entryData = journalEntryData;
                Refresh();
            }
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }
        public void Refresh()
        {
            RefreshText();
        }
        public void Show()
        {
            gameObject.SetActive(true);
        }
        #endregion API

        protected override void RefreshText()
        {
            if (entryData == null)
                return;

            // The month number selects the key, so month 3 reads Time_Month_3. The year is written
            // with two digits, and both are placed into the separator format.
            timeText.text = Localizer.Format("TownJournal_Entry_Separator", Localizer.Get($"Time_Month_{entryData.DateTime.Month}"), entryData.DateTime.ToString("yy"));
        }
    }
}
