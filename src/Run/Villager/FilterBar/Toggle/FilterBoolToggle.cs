/*
 * Toggle that stands for one value of a boolean filter; its localized name comes from locaKey.
 */
using System;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.FilterBar.Toggle
{
    public class FilterBoolToggle : FilterToggle
    {
        [SerializeField] private bool correspondingValue;
        [SerializeField] private string locaKey;

        public bool CorrespondingValue => correspondingValue;

        public event Action<bool> OnChangeFilterValue = (a) => { };

        public override void ChangeFilter(bool enable)
        {
            // The value is sent before the base call raises OnTurnOnOff, so the owning filter's
            // Value is already set when Enable changes.
            if (enable)
            {
                OnChangeFilterValue.Invoke(correspondingValue);
            }
            base.ChangeFilter(enable);
        }

        public override string GetLocalizedFilterName()
        {
            return Localizer.Get(locaKey);
        }
    }
}
