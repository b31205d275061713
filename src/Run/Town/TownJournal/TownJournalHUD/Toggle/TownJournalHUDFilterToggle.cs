/*
 * Base for town journal filter toggles. It binds a TownJournalFilter, keeps the toggle's isOn and
 * the filter's FilterEnabled in step in both directions, and matches filters by Id.
 */
using Kingdom.Run.Villager.FilterBar.Toggle;

using UnityEngine;
using UnityEngine.EventSystems;

namespace Kingdom.Run.Town.TownJournal.TownJournalHUD.Toggle
{
    public abstract class TownJournalHUDFilterToggle : FilterToggle, IPointerEnterHandler, IPointerExitHandler
    {
        public static class Constants
        {
            public const string TownJournalDisplayInfos = "TownJournal_DisplayInfos";
            public const string TownJournalHideInfos = "TownJournal_HideInfos";
        }

        public TownJournalFilter LinkedJournalFilter { get; protected set; }

        #region API

        public override void ChangeFilter(bool enable)
        {
            base.ChangeFilter(enable);

            // The toggle's state is written back into the filter object so it outlives this
            // toggle; the write is skipped when no filter is bound.
            if (LinkedJournalFilter != null)
            {
                LinkedJournalFilter.FilterEnabled = isOn;
            }
        }


        public bool IsMatchingFilter(TownJournalFilter filterToCheck)
        {
            // A match needs both the toggle switched on and an equal filter Id; the filter objects
            // themselves are not compared.
            return isOn && LinkedJournalFilter.Id == filterToCheck.Id;
        }

        public virtual void SetTownJournalFilter(TownJournalFilter newJournalFilter)
        {
            LinkedJournalFilter = newJournalFilter;

            // Binding takes the filter's saved enabled state, so a rebuilt HUD shows the same on
            // and off choices.
            isOn = LinkedJournalFilter.FilterEnabled;
        }

        #endregion API
    }
}
