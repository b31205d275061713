/*
 * Toggle that stands for one class in a class filter. When switched on, it sends that class to the
 * filter before the base on/off notification.
 */
using System;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.FilterBar.Toggle
{
    public class FilterClassToggle : FilterToggle
    {
        [SerializeField] private Class.Class correspondingClass;

        public Class.Class CorrespondingClass => correspondingClass;

        public event Action<Class.Class> OnChangeFilterClass = (a) => { };

        public override void ChangeFilter(bool enable)
        {
            if (enable)
            {
                OnChangeFilterClass.Invoke(correspondingClass);
            }
            base.ChangeFilter(enable);
        }

        public override bool CanDisplayTooltip()
        {
            // No tooltip is offered when no class is assigned.
            return correspondingClass != null;
        }

        public override string GetLocalizedFilterName()
        {
            return Localizer.Get(correspondingClass.NameLocaKey);
        }
    }
}
