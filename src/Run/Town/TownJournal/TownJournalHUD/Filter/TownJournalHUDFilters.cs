/*
 * Base for the journal HUD filter bars. Init binds the serialized filter items, in order, to the
 * serialized toggles, hides any toggles left over, and counts how many are active. Any toggle
 * change is rebroadcast as OnFilterChanged, and subclasses decide through
 * IsTownJournalFilterMatching whether an entry passes.
 */
using System;
using System.Collections.Generic;

using Kingdom.Run.Town.TownJournal.TownJournalHUD.Toggle;

using UnityEngine;

namespace Kingdom.Run.Town.TownJournal.TownJournalHUD.Filter
{
    public abstract class TownJournalHUDFilters
    {
        [SerializeField] List<TownJournalHUDFilterToggle> hudFilterToggles;
        [SerializeField] TownJournalFilterItems filterItems;

        public int ActiveTogglesNb { get; protected set; }
        public List<TownJournalHUDFilterToggle> HudFilterToggles => hudFilterToggles;

        // Events
        public event Action OnFilterChanged = () => { };


        #region API with mono
        /// <summary>
        /// Toggle i takes item i. With 5 toggles and 3 items, toggles 0 to 2 are shown and bound,
        /// toggles 3 and 4 are hidden, and ActiveTogglesNb becomes 3.
        /// </summary>
        virtual public void Init()
        {
            ActiveTogglesNb = 0;
            for(int i = 0; i < hudFilterToggles.Count; ++i)
            {
                if (i < filterItems.Items.Length)
                {
                    hudFilterToggles[i].gameObject.SetActive(true);
                    hudFilterToggles[i].SetTownJournalFilter(filterItems.Items[i]);
                    hudFilterToggles[i].OnTurnOnOff += OnFilterToggleChanged;
                    ++ActiveTogglesNb;
                }
                else
                {
                    hudFilterToggles[i].gameObject.SetActive(false);
                }
            }
        }
        #endregion API with mono

        #region Others
        /// <summary>
        /// The toggle's new value is ignored; listeners only learn that some filter changed and
        /// must re-run the matching themselves.
        /// </summary>
        protected void OnFilterToggleChanged(bool newValue)
        {
            OnFilterChanged();
        }
        #endregion

        #region Inner API
        public abstract bool IsTownJournalFilterMatching(TownJournalEntry journalEntry);
        #endregion
    }
}
