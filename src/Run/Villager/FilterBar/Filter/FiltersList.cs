/*
 * A composite filter that holds child filters and accepts a villager only when every child accepts
 * it. Extra custom filters are consulted only when no child is enabled. AddRefreshListener
 * subscribes the action to this list and to each child, so the same action must be passed to
 * RemoveRefreshListener. CopyFilter pulls state from another list child by child, matched by
 * runtime type, and adopts any RoyalHeirFilter that has no counterpart as a custom filter.
 */
using System;
using System.Collections.Generic;
using Kingdom.Run.Villager.FilterBar.Toggle;
using UnityEngine;

namespace Kingdom.Run.Villager.FilterBar.Filter
{
    [Serializable]
    public class FiltersList : Filter
    {
        public Filter[] Filters => filters;

        [SerializeField, SerializeReference]
        private Filter[] filters;

        /// <summary>
        /// Found lazily in AdaptUIToggles and cached after the first lookup.
        /// </summary>
        private FilterBoolToggle filterBoolToggle;
        /// <summary>
        /// Filters adopted from another list that have no matching child here.
        /// </summary>
        private List<Filter> customFilters = new List<Filter>();

        public void AddRefreshListener(Action action)
        {
            OnFilterChanged += action;
            for (int i = 0; i < filters.Length; i++)
                filters[i].OnFilterChanged += action;
        }
        public void RemoveRefreshListener(Action action)
        {
            OnFilterChanged -= action;
            for (int i = 0; i < filters.Length; i++)
                filters[i].OnFilterChanged -= action;
        }
        public override void CopyFilter(Filter otherFilter, bool copyCurrentState = false)
        {
            if (otherFilter is not FiltersList otherFiltersList)
                return;

            base.CopyFilter(otherFilter, copyCurrentState);

            // Cleared first so repeated copies do not pile up adopted filters.
            customFilters.Clear();

            for (int filterIndex = 0; filterIndex < otherFiltersList.Filters.Length; filterIndex++)
            {
                // Matches on exact runtime type, so a subclass does not count as the same filter,
                // and only the first child of that type receives the state.
                Filter filter = Array.Find(filters, filter => filter.GetType() == otherFiltersList.Filters[filterIndex].GetType());
                if (filter != null)
                    filter.CopyFilter(otherFiltersList.Filters[filterIndex], copyCurrentState);
                else if (otherFiltersList.Filters[filterIndex] is RoyalHeirFilter)
                {
                    // The other list's own instance is adopted rather than cloned, so both lists
                    // share that object.
                    filter = otherFiltersList.Filters[filterIndex];
                    filter.CopyFilter(filter, copyCurrentState);
                    customFilters.Add(filter);
                }
            }

            AdaptUIToggles();
        }

        public override Filter DeepCopy()
        {
            FiltersList cloneFilter = new FiltersList();
            // Only the child array is cloned here, and the clone's customFilters starts empty.
            cloneFilter.filters = new Filter[filters.Length];
            for (int i = 0; i < filters.Length; i++)
                cloneFilter.filters[i] = filters[i].DeepCopy();

            return cloneFilter;
        }
        public override void Init()
        {
            base.Init();

            // Recreates the list if it is null at this point.
            customFilters ??= new List<Filter>();

            for (int i = 0; i < Filters.Length; i++)
                Filters[i].Init();

            AdaptUIToggles();
        }
        public override bool IsVillagerMatching(Villager villager)
        {
            if (base.IsVillagerMatching(villager))
                return true;

            // Example: if the children are all disabled but one of them rejects the villager, the
            // result is still false; custom filters only run when filterEnable stays false.
            bool filterEnable = false;
            for (int i = 0; i < Filters.Length; i++)
            {
                if (Filters[i].Enable == true)
                    filterEnable = true;

                if (Filters[i].IsVillagerMatching(villager) == false)
                    return false;
            }

            for (int i = 0; i < customFilters.Count; i++)
            {
                if (filterEnable == false && customFilters[i].Enable == true && customFilters[i].IsVillagerMatching(villager) == false)
                    return false;
            }

            return true;
        }
        protected override void AdaptUIToggles()
        {
            // With no toggle group there is no UI to sync.
            if (ToggleGroup == null)
                return;

            if (filterBoolToggle == null)
                filterBoolToggle = ToggleGroup.GetComponentInChildren<FilterBoolToggle>();

            // Only switches the toggle on, so a disabled list leaves the toggle's state untouched.
            if (Enable == true)
                filterBoolToggle.isOn = Enable;
        }
    }
}
