/*
 * Combines several filter groups: a relation passes only when every group matches it, so within a
 * group any active toggle suffices but all groups must agree. An empty array lets everything
 * through, and Init and the listener methods forward to each group.
 */
using System;
using UnityEngine;

namespace Kingdom.Run.Villager.SocialRelation
{
    [Serializable]
    public class SocialRelationHUDFiltersList
    {
        [SerializeField] private SocialRelationHUDFilters[] filters;

        public virtual bool AreSocialRelationFiltersMatching(Relation relation)
        {
            for (int i = 0; i < filters.Length; i++)
            {
                if (!filters[i].IsSocialRelationFilterMatching(relation))
                {
                    return false;
                }
            }

            return true;
        }

        public virtual void Init()
        {
            for (int i = 0; i < filters.Length; i++)
            {
                filters[i].Init();
            }
        }

        public void AddRefreshListener(Action action)
        {
            for (int i = 0; i < filters.Length; i++)
            {
                // Subscribing to every group means the handler runs whenever a toggle in any group
                // changes.
                filters[i].OnFilterChanged += action;
            }
        }

        public void RemoveRefreshListener(Action action)
        {
            for (int i = 0; i < filters.Length; i++)
            {
                filters[i].OnFilterChanged -= action;
            }
        }
    }
}
