/*
 * One group of relation filter toggles: Init binds the first toggles to the configured filter
 * items and hides the rest. The group matches a relation when any bound toggle is on with an id
 * equal to the relation's category name, and any toggle change raises OnFilterChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Villager.SocialRelation
{
    [Serializable]
    public class SocialRelationHUDFilters
    {
        [SerializeField] private List<SocialRelationHUDFilterToggle> hudFilterToggles;
        [SerializeField] private SocialRelationFilterItems filterItems;

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action OnFilterChanged = () => { };
        public int ActiveTogglesNb { get; protected set; }

        public List<SocialRelationHUDFilterToggle> HudFilterToggles
        {
            get { return hudFilterToggles; }
        }

        public virtual void Init()
        {
            ActiveTogglesNb = 0;

            for (int i = 0; i < hudFilterToggles.Count; i++)
            {
                // Example: 5 toggles and 3 items give an ActiveTogglesNb of 3, with toggles 3 and
                // 4 hidden; matching scans only that active prefix.
                if (i < filterItems.Items.Length)
                {
                    hudFilterToggles[i].gameObject.SetActive(true);
                    hudFilterToggles[i].SetSocialRelationFilter(filterItems.Items[i]);
                    hudFilterToggles[i].OnTurnOnOff += OnFilterToggleChanged;
                    ActiveTogglesNb++;
                }
                else
                {
                    hudFilterToggles[i].gameObject.SetActive(false);
                }
            }
        }
        
        public bool IsSocialRelationFilterMatching(Relation relation)
        {
            for (int i = 0; i < ActiveTogglesNb; i++)
            {
                // Matching uses the enum name of the category, so filter ids must equal those
                // names exactly.
                if (HudFilterToggles[i].IsMatchingFilter(relation.Category.ToString()))
                {
                    return true;
                }
            }

            return false;
        }

        protected void OnFilterToggleChanged(bool newValue)
        {
            OnFilterChanged();
        }
    }
}
