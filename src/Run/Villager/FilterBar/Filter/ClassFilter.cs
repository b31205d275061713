/*
 * Filters villagers by their current class. Class holds the selected class and classAtStart the
 * serialized default. AdaptUIToggles marks the FilterClassToggle for the selected class, and a
 * toggle turned on reports its class back through ChangeValue, which raises OnFilterChanged.
 */
using Kingdom.Run.Villager.FilterBar.Toggle;
using System;
using UnityEngine;

namespace Kingdom.Run.Villager.FilterBar.Filter
{
    [Serializable]
    public class ClassFilter : Filter
    {
        [SerializeField] private Class.Class classAtStart;

        private FilterClassToggle[] filterClassToggles;

        /// <summary>
        /// classCopy becomes the live Class, so DeepCopy keeps both the default and the current
        /// selection.
        /// </summary>
        public ClassFilter(Class.Class classAtStart, Class.Class classCopy)
        {
            this.classAtStart = classAtStart;
            Class = classCopy;
        }

        public Class.Class Class { get; set; }

        public override void CopyFilter(Filter otherFilter, bool copyCurrentState = false)
        {
            ClassFilter otherClassFilter = otherFilter as ClassFilter;
            if (otherClassFilter == null)
            {
                return;
            }

            base.CopyFilter(otherFilter, copyCurrentState);

            // Unlike BoolFilter, the class is copied even when the copy leaves the filter
            // disabled.
            Class = copyCurrentState ? otherClassFilter.Class : otherClassFilter.classAtStart;

            AdaptUIToggles();
        }

        public override Filter DeepCopy()
        {
            return new ClassFilter(classAtStart, Class);
        }

        public override bool IsVillagerMatching(Villager villager)
        {
            if (base.IsVillagerMatching(villager))
            {
                return true;
            }

            // Matching compares class Ids, while AdaptUIToggles compares class references. While
            // the filter is enabled, Class must be set.
            return villager.ClassesOwner.CurrentClass.Id == Class.Id;
        }

        public override void Init()
        {
            base.Init();
            Class = classAtStart;
            AdaptUIToggles();
        }

        protected override void AdaptUIToggles()
        {
            if (ToggleGroup == null)
            {
                return;
            }

            bool firstInit = false;

            // The toggles are fetched and subscribed to only on the first call; later calls reuse
            // the cached array.
            if (filterClassToggles == null)
            {
                firstInit = true;
                filterClassToggles = ToggleGroup.GetComponentsInChildren<FilterClassToggle>();
            }

            for (int i = 0; i < filterClassToggles.Length; i++)
            {
                if (Enable && filterClassToggles[i].CorrespondingClass == Class)
                {
                    filterClassToggles[i].isOn = true;
                }

                if (firstInit)
                {
                    filterClassToggles[i].OnChangeFilterClass += ChangeValue;
                }
            }
        }

        private void ChangeValue(Class.Class newClass)
        {
            Class = newClass;
            TriggerOnFilterChanged();
        }
    }
}
