/*
 * Common base of the villager filters, holding the enabled state, the UI toggle group and the
 * OnFilterChanged event. Init reads the serialized start state and subscribes ChangeEnable to
 * every FilterToggle under the group. Switching a toggle on or off therefore updates Enable and
 * notifies listeners. Subclasses add their own value and matching test.
 */
using System;
using TPLib;
using TPLib.Log;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.FilterBar.Filter
{
    [Serializable]
    public abstract class Filter
    {
        [SerializeField] private bool enableAtStart;
        [SerializeField] private ToggleGroup toggleGroup;

        public event Action OnFilterChanged = () => { };

        public abstract Filter DeepCopy();

        protected abstract void AdaptUIToggles();

        public bool Enable { get; set; } 
        protected ToggleGroup ToggleGroup => toggleGroup;

        public virtual void CopyFilter(Filter otherFilter, bool copyCurrentLayout = false)
        {
            Enable = copyCurrentLayout ? otherFilter.Enable : otherFilter.enableAtStart;
            
            if (ToggleGroup != null && !Enable)
            {
                // SetAllTogglesOff(true) sends the toggles' change callbacks, which reach
                // ChangeEnable(false) through FilterToggle once its Start has run.
                ToggleGroup.SetAllTogglesOff(true);
            }
        }

        public virtual bool IsVillagerMatching(Villager villager)
        {
            if (villager == null)
            {
                TPSingleton<Run.Town.TownManager>.Instance.LogError($"Can't GetVillagerMatch because the villager is null");
                return true;
            }

            // A disabled filter accepts every villager. Subclasses return early on true and apply
            // their own test only when enabled.
            return !Enable;
        }

        public virtual void Init()
        {
            Enable = enableAtStart;

            if (!Enable)
            {
                toggleGroup.SetAllTogglesOff(true);
            }

            Toggle.FilterToggle[] filterToggles = ToggleGroup.GetComponentsInChildren<Toggle.FilterToggle>();

            foreach (var toggle in filterToggles)
            {
                // Each call adds another handler, so calling Init twice would run ChangeEnable
                // twice for each toggle change.
                toggle.OnTurnOnOff += ChangeEnable;
            }
        }

        protected virtual void ChangeEnable(bool newValue)
        {
            Enable = newValue;
            TriggerOnFilterChanged();
        }

        protected void TriggerOnFilterChanged()
        {
            OnFilterChanged.Invoke();
        }
    }
}
