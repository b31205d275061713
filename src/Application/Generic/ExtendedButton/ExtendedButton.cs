/*
 * Keeps a list of add-on components attached to a button and forwards state changes to them. A
 * selection string and a choice list offer the component ids not yet in the list. Choosing one
 * adds that component to the GameObject, initialises it with the button, records it, then resets
 * the selection. At Start it subscribes to the BetterButton's interactable-changed event, and each
 * change passes the stored hover flag and the new interactable state to every listed component.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Framework.UI;
using Kingdom.Application.Generic.ExtendedButton.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.ExtendedButton
{
    public class ExtendedButton : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
    {
        [SerializeField]
        private BetterButton button;
        /// <summary>
        /// Holds the chosen component id; OnSelectComponentChanged resets it to the placeholder
        /// after handling a choice.
        /// </summary>
        [SerializeField]
        private string selectedComponent = "Select Component";
        private readonly string[] allComponentsName = { IconMultipleAppearancesComponent.Constants.ComponentId };
        [SerializeField]
        private List<ExtendedButtonComponent> components;

        /// <summary>
        /// Returns the placeholder plus each known component id not already in components. Walking
        /// backwards lets null entries be removed in place without skipping an element. Example:
        /// with an IconMultipleAppearancesComponent already listed, only the placeholder is
        /// returned.
        /// </summary>
        private IEnumerable<string> GetAvailableChoice()
        {
            List<string> availableChoices = allComponentsName.ToList();
            availableChoices.Insert(0, "Select Component");

            if (components != null)
            {
                for (int i = components.Count - 1; i >= 0; i--)
                {
                    if (components[i] == null)
                    {
                        components.RemoveAt(i);
                        continue;
                    }

                    if (availableChoices.Contains(components[i].ComponentId))
                    {
                        availableChoices.Remove(components[i].ComponentId);
                    }
                }
            }
            
            return availableChoices;
        }

        private void OnSelectComponentChanged()
        {
            if (selectedComponent == IconMultipleAppearancesComponent.Constants.ComponentId)
            {
                Type componentIconMultipleAppeareancesType = typeof(IconMultipleAppearancesComponent);
                // A new component is added only when the GameObject has none yet; otherwise the
                // existing one is recorded instead.
                if (gameObject.GetComponent(componentIconMultipleAppeareancesType) == null)
                {
                    ExtendedButtonComponent newComponent = gameObject.AddComponent(componentIconMultipleAppeareancesType) as ExtendedButtonComponent;
                    newComponent?.Init(button);
                    (components ??= new List<ExtendedButtonComponent>()).Add(newComponent);
                }
                else
                {
                    // Prevents duplicate list entries when the component already exists on the
                    // GameObject.
                    if (!components.Contains(gameObject.GetComponent(componentIconMultipleAppeareancesType) as ExtendedButtonComponent))
                    {
                        components.Add(gameObject.GetComponent(componentIconMultipleAppeareancesType) as ExtendedButtonComponent);
                    }
                }
            }
            // Resets the selection so the same id can be chosen again.
            selectedComponent = "Select Component";

        }

        protected Selectable LinkedSelectable { get; private set; }

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerClick(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }

        #region DBG
        private bool dbgFakeState;
        #endregion
        
        private void Start()
        {
            #region DBG
            dbgFakeState = false;
            #endregion

            // Fills LinkedSelectable from a Selectable on this GameObject when it is not already
            // set.
            if (LinkedSelectable is null)
            {
                LinkedSelectable = GetComponent<Selectable>();
            }

            if (button == null)
            {
                return;
            }

            // Subscribes only when a button is assigned; without one, components get no
            // interactable changes from this class.
            button.OnInteractableChanged += OnInteractableChanged;
            
        }
        
        private void OnInteractableChanged(bool value)
        {
            bool interactable = value;
            if (LinkedSelectable is null)
            {
                LinkedSelectable = GetComponent<Selectable>();
            }

            if (components == null)
            {
                return;
            }

            foreach (var extendedButtonComponent in components)
            {
                // Hover goes first so that InteractableChanged, which redraws appearances using
                // MouseHover, sees the stored hover flag and not a stale one.
                extendedButtonComponent.OnMouseHoverChanged(mouseHover);
                extendedButtonComponent.InteractableChanged(interactable);
            }
        }

        private bool mouseHover;
    }
}
