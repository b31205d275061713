/*
 * Base for two-state filters. Init or CopyFilter sets Value, and AdaptUIToggles mirrors it onto
 * the FilterBoolToggle children of the toggle group. A toggle that is turned on feeds its value
 * back through ChangeValue, which raises OnFilterChanged.
 */
using Kingdom.Run.Villager.FilterBar.Toggle;
using System;
using UnityEngine;

namespace Kingdom.Run.Villager.FilterBar.Filter
{
    [Serializable]
    public abstract class BoolFilter : Filter
    {
        /// <summary>
        /// Serialized starting value, read by Init and by CopyFilter without copyCurrentState;
        /// Value holds the live state.
        /// </summary>
        [SerializeField] private bool valueAtStart = true;

        private FilterBoolToggle[] filterBoolToggles;

        protected BoolFilter()
        {

        }

        protected virtual string ValueAtStartLabel => "Value At Start";

        public bool Value { get; set; }

        public override void CopyFilter(Filter otherFilter, bool copyCurrentState = false)
        {
            BoolFilter otherBoolFilter = otherFilter as BoolFilter;
            // A filter of another type is ignored entirely, so not even Enable is copied.
            if (otherBoolFilter == null)
            {
                return;
            }

            base.CopyFilter(otherFilter, copyCurrentState);

            // When the copy leaves this filter disabled, Value keeps its previous content and the
            // toggles are not adapted; the base call has already switched them off.
            if (!Enable)
            {
                return;
            }

            Value = copyCurrentState ? otherBoolFilter.Value : otherBoolFilter.valueAtStart;

            AdaptUIToggles();
        }

        public override void Init()
        {
            base.Init();

            Value = valueAtStart;
            AdaptUIToggles();
        }

        protected override void AdaptUIToggles()
        {
            if (ToggleGroup == null)
            {
                return;
            }

            bool firstInit = false;

            // The toggles are looked up once and cached. firstInit makes sure ChangeValue is
            // subscribed only on that first pass, so later calls add no handlers.
            if (filterBoolToggles == null)
            {
                firstInit = true;
                filterBoolToggles = ToggleGroup.GetComponentsInChildren<FilterBoolToggle>();
            }

            for (int i = 0; i < filterBoolToggles.Length; i++)
            {
                // Only the toggle whose value matches is switched on, and only while the filter is
                // enabled; other toggles are not touched here.
                if (Enable && filterBoolToggles[i].CorrespondingValue == Value)
                {
                    filterBoolToggles[i].isOn = true;
                }

                if (firstInit)
                {
                    filterBoolToggles[i].OnChangeFilterValue += ChangeValue;
                }
            }
        }

        private void ChangeValue(bool newValue)
        {
            Value = newValue;
            TriggerOnFilterChanged();
        }
    }
}
