/*
 * Moves this object one place later among its siblings while the toggle is on or hovered, and
 * returns it to a captured index otherwise. GetSiblingIndex must run first, because it reads both
 * indices from the object's current position.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Kingdom.Application.Generic.ExtendedToggle.Components
{
    public class ChangeSiblingIndexComponent : ExtendedToggleComponent
    {
        [SerializeField] private int defaultSiblingIndex;
        [SerializeField] private int isOnSiblingIndex;

        public override string ComponentId => Constants.ComponentId;

        public void GetSiblingIndex()
        {
            defaultSiblingIndex = transform.GetSiblingIndex();
            isOnSiblingIndex = transform.GetSiblingIndex() + 1;
        }

        public override void ToggleValueChanged(bool isOn)
        {
            base.ToggleValueChanged(isOn);
            // Only value changes reach this method, so a hover change alone does not move the
            // object until the owner next reports a value. For example, an object captured at
            // index 3 goes to 4 when on or hovered.
            transform.SetSiblingIndex(isOn || MouseHover ? isOnSiblingIndex : defaultSiblingIndex);
        }

        public static class Constants
        {
            public const string ComponentId = "Change Sibling Index";
        }
    }
}
