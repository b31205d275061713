/*
 * Routes a Unity Toggle's value changes and pointer events to a list of ExtendedToggleComponent
 * behaviours on the same object. Start subscribes to the toggle and pushes its current value once.
 * Each dispatch first hands every component the stored hover flag and then the event, so
 * components decide their look from hover and on state together. Value dispatches and hover
 * notifications are gated on the linked Selectable being interactable, and ChangeState can push a
 * chosen hover and on state past that gate. The editor region builds the add-component choices and
 * attaches the chosen component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdom.Application.Generic.ExtendedToggle.Components;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.ExtendedToggle
{
    public class ExtendedToggle : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
    {
        [SerializeField]
        private Toggle toggle;
        [SerializeField]
        private List<ExtendedToggleComponent> components;
        /// <summary>
        /// These are the ten component ids offered for adding, in the order they appear as choices;
        /// each must match a case in OnSelectComponentChanged.
        /// </summary>
        readonly string[] allComponentsName = new string[]
        {
            MultipleTargetGraphicComponent.Constants.ComponentId,
            MultipleSpriteComponent.Constants.ComponentId,
            IconMultiplePositionsComponent.Constants.ComponentId,
            ListenMouseEventComponent.Constants.ComponentId,
            ChangeSiblingIndexComponent.Constants.ComponentId,
            ToggleIconsStatesComponent.Constants.ComponentId,
            IconMultipleAppearancesComponent.Constants.ComponentId,
            ObjectMultipleScalesComponent.Constants.ComponentId,
            ImageMultipleColorsComponent.Constants.ComponentId,
            ObjectConditionalDisplayComponent.Constants.ComponentId,
        };
        /// <summary>
        /// This placeholder text matches no case in the type switch, so it maps to no component;
        /// the editor methods restore it after every selection.
        /// </summary>
        [SerializeField]
        private string selectedComponent = "Select Component";
        /// <summary>
        /// This is filled lazily by Start or TryToggleValueChanged. The pointer handlers use it
        /// without a lookup, so they rely on one of those having run first.
        /// </summary>
        protected Selectable LinkedSelectable { get; private set; }

        /// <summary>
        /// This is set by ChangeState and cleared only in Start. While it is true, value changes
        /// reach the components even when the Selectable is not interactable.
        /// </summary>
        private bool dbgFakeState;
        /// <summary>
        /// This is the last known hover state; it is pushed to every component before each
        /// forwarded event.
        /// </summary>
        private bool mouseHover;

        private void Start()
        {
            dbgFakeState = false;
            // This keeps a Selectable already found by an earlier ChangeState call.
            LinkedSelectable ??= GetComponent<Selectable>();
            // Without a toggle there is nothing to listen to, so the components get no initial
            // value.
            if (toggle == null)
            {
                return;
            }
            toggle.onValueChanged.AddListener(TryToggleValueChanged);
            // Pushing the current value once brings every component in line with the toggle's
            // starting state.
            TryToggleValueChanged(toggle.isOn);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (LinkedSelectable.IsInteractable())
            {
                // Because && binds tighter than ||, the click is forwarded when the toggle is off,
                // or when it belongs to a group that allows switching off. A toggle that is on and
                // has no group does not forward it.
                if (!toggle.isOn || toggle.group != null && toggle.group.allowSwitchOff)
                {
                    if (components == null) return;
                    foreach (ExtendedToggleComponent component in components)
                    {
                        component.OnPointerClick(eventData);
                    }
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hover counts only while the Selectable is interactable, so a disabled toggle never
            // records hover.
            mouseHover = (LinkedSelectable.IsInteractable());
            if (components == null) return;
            if (LinkedSelectable.IsInteractable())
            {
                foreach (ExtendedToggleComponent component in components)
                {
                    component.OnMouseHoverChanged(mouseHover);
                    component.OnPointerEnter(eventData);
                }
            }
            
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // The hover flag is always cleared, but components are told only while the Selectable
            // is interactable.
            mouseHover = (false);
            if (components == null) return;
            if (LinkedSelectable.IsInteractable())
            {
                foreach (ExtendedToggleComponent component in components)
                {
                    component.OnMouseHoverChanged(mouseHover);
                    component.OnPointerExit(eventData);
                }
            }
        }

        /// <summary>
        /// A value change is forwarded only while the Selectable is interactable, or after
        /// ChangeState has set the bypass flag.
        /// </summary>
        public virtual void TryToggleValueChanged(bool isOn)
        {
            // The lookup is repeated here so that a ChangeState call made before Start still finds
            // the Selectable.
            LinkedSelectable??= GetComponent<Selectable>();
            if (LinkedSelectable.interactable || dbgFakeState)
            {
                ToggleValueChanged(isOn);
            }
        }

        public virtual void ToggleValueChanged(bool isOn)
        {
            if (components == null) return;
            foreach (ExtendedToggleComponent component in components)
            {
                // The hover flag is set first, so each component's ToggleValueChanged reads hover
                // and on state from the same moment.
                component.OnMouseHoverChanged(mouseHover);
                component.ToggleValueChanged(isOn);
            }
        }

        /// <summary>
        /// This passes the given state straight to the components without changing toggle.isOn. It
        /// sets the bypass flag so the state applies even when the Selectable is not interactable.
        /// </summary>
        public void ChangeState(bool hover, bool isOn)
        {
            mouseHover = hover;
            dbgFakeState = true;
            TryToggleValueChanged(isOn);
        }

        #region EDITOR_ONLY

        /// <summary>
        /// Returns the placeholder followed by every component id not yet in the list. As a side
        /// effect it deletes null entries from the component list, walking backwards so that
        /// RemoveAt does not skip the next element.
        /// </summary>
        private IEnumerable<string> GetAvailableChoice()
        {
            // Clean list from null
            List<string> ret = allComponentsName.ToList();
            ret.Insert(0, "Select Component");
            if (components != null)
            {
                for (var i = components.Count - 1; i >= 0; i--)
                {
                    if (components[i] == null)
                    {
                        components.RemoveAt(i);
                        continue;
                    }
                    
                    if (ret.Contains(components[i].ComponentId))
                        ret.Remove(components[i].ComponentId);
                }
            }
            
            return ret;
        }
        /// <summary>
        /// Maps the chosen id to a component type. If the object lacks that component it is added,
        /// given the toggle and listed; if it exists but is not listed, the existing one is listed.
        /// An unknown id or the placeholder does nothing.
        /// </summary>
        private void OnSelectComponentChanged()
        {

            Type compType = selectedComponent switch
            {
                MultipleTargetGraphicComponent.Constants.ComponentId => typeof(MultipleTargetGraphicComponent),
                MultipleSpriteComponent.Constants.ComponentId => typeof(MultipleSpriteComponent),
                ChangeSiblingIndexComponent.Constants.ComponentId => typeof(ChangeSiblingIndexComponent),
                IconMultiplePositionsComponent.Constants.ComponentId => typeof(IconMultiplePositionsComponent),
                ListenMouseEventComponent.Constants.ComponentId => typeof(ListenMouseEventComponent),
                ToggleIconsStatesComponent.Constants.ComponentId => typeof(ToggleIconsStatesComponent),
                IconMultipleAppearancesComponent.Constants.ComponentId => typeof(IconMultipleAppearancesComponent),
                ObjectMultipleScalesComponent.Constants.ComponentId => typeof(ObjectMultipleScalesComponent),
                ImageMultipleColorsComponent.Constants.ComponentId => typeof(ImageMultipleColorsComponent),
                ObjectConditionalDisplayComponent.Constants.ComponentId => typeof(ObjectConditionalDisplayComponent),
                _ => null
            };

            if (compType != null)
            {
                if (gameObject.GetComponent(compType) == null)
                {
                    ExtendedToggleComponent component = gameObject.AddComponent(compType) as ExtendedToggleComponent;
                    // Init copies the toggle reference so the new component can read the toggle's
                    // state.
                    component?.Init(toggle);
                    (components ??= new List<ExtendedToggleComponent>()).Add(component);
                }
                else
                {
                    if (!components.Contains(gameObject.GetComponent(compType)))
                         components.Add(gameObject.GetComponent(compType) as ExtendedToggleComponent);
                }
            }

            // Returning to the placeholder lets the same field pick another component next time.
            selectedComponent = "Select Component";
        }

        #endregion
    }
}
