/*
 * Defines condition-tagged behaviours and the rule that picks one of them for a button's current
 * state. Each conditional object carries an ExtendedButtonCondition flag set and applies itself to
 * a component; the appearance variant sets an Image's sprite. A UI element holds target components
 * and, given hover and interactable flags, chooses the best-matching conditional object and
 * applies it to every target.
 */
using System;
using System.Collections.Generic;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Kingdom.Application.Generic.ExtendedButton.ConditionalsBehaviour
{
    /// <summary>
    /// Pairs a set of condition flags with an action on a component of type T; subclasses decide
    /// what the action does.
    /// </summary>
    [Serializable]
    public abstract class ExtendedButtonConditionalObject<T> where T : Component
    {
        [SerializeField]
        [FormerlySerializedAs("_conditions")]
        private ExtendedButtonCondition conditions;
        public ExtendedButtonCondition Conditions => conditions;
        public abstract void ApplyBehaviour(T target);
    }

    [Serializable]
    public class ExtendedButtonConditionalAppearance : ExtendedButtonConditionalObject<Image>
    {
        [SerializeField]
        private Sprite sprite;
        public override void ApplyBehaviour(Image target)
        {
            target.sprite = sprite;
        }
    }

    public abstract class ExtendedButtonUIElement<T> where T : Component
    {
        [SerializeField]
        private T[] targets;
        protected T[] Targets => targets;

        /// <summary>
        /// An object counts as active when its flags include the current hover state or the current
        /// interactable state. Among active objects, the first one holding both wins, then the
        /// first holding the interactable state, then the first holding the hover state. When none
        /// is active, the last object whose flags equal None is applied, if there is one.
        /// </summary>
        public virtual void UpdateConditional(ExtendedButtonConditionalObject<T>[] conditionalObjects, bool hover, bool interactable)
        {
            ExtendedButtonConditionalObject<T> noneConditional = null;
            List<ExtendedButtonConditionalObject<T>> activeConditionalObjects = new();

            foreach (var conditionalObject in conditionalObjects)
            {
                if (conditionalObject.Conditions.HasFlag(hover ? ExtendedButtonCondition.MouseHover : ExtendedButtonCondition.MouseExit) ||
                    conditionalObject.Conditions.HasFlag(interactable ? ExtendedButtonCondition.Interactable : ExtendedButtonCondition.NotInteractable))
                {
                    activeConditionalObjects.Add(conditionalObject);
                }

                // Each None entry overwrites the previous one, so the last None entry in the array
                // becomes the fallback.
                if (conditionalObject.Conditions == ExtendedButtonCondition.None)
                {
                    noneConditional = conditionalObject;
                }
            }

            if (activeConditionalObjects.Count == 0)
            {
                if (noneConditional != null)
                {
                    Targets.ForEach(x => noneConditional.ApplyBehaviour(x));
                }

                return;
            }

            ExtendedButtonCondition fullCondition = ExtendedButtonCondition.None;
            // Example: hovered but not interactable gives MouseHover | NotInteractable. An object
            // flagged MouseHover alone loses to one flagged NotInteractable alone, because the
            // interactable match is tried first.
            fullCondition |= hover ? ExtendedButtonCondition.MouseHover : ExtendedButtonCondition.MouseExit;
            fullCondition |= interactable ? ExtendedButtonCondition.Interactable : ExtendedButtonCondition.NotInteractable;

            ExtendedButtonConditionalObject<T> fullConditionalPosition = activeConditionalObjects.Find(x => x.Conditions.HasFlag(fullCondition));
            if (fullConditionalPosition != null)
            {
                // If we reach here, it means we found both condition. 
                Targets.ForEach(x => fullConditionalPosition.ApplyBehaviour(x));
                return;
            }

            //  Find only interactable
            ExtendedButtonConditionalObject<T> isOnConditionalPosition = activeConditionalObjects.Find(x => x.Conditions.HasFlag(interactable ? ExtendedButtonCondition.Interactable : ExtendedButtonCondition.NotInteractable));
            if (isOnConditionalPosition != null)
            {
                Targets.ForEach(x => isOnConditionalPosition.ApplyBehaviour(x));
                return;
            }

            // Find only hover
            ExtendedButtonConditionalObject<T> isHoverConditionalPosition = activeConditionalObjects.Find(x => x.Conditions.HasFlag(hover ? ExtendedButtonCondition.MouseHover : ExtendedButtonCondition.MouseExit));
            // Every active object that reaches this point holds the hover state, since none held
            // the interactable state, so this picks the first active object.
            if (isHoverConditionalPosition != null)
            {
                Targets.ForEach(x => isHoverConditionalPosition.ApplyBehaviour(x));
            }
        }

        public abstract void UpdateConditional(bool hover, bool interactable);
    }
    
    [Serializable]
    public class ExtendedButtonUIElementAppearance : ExtendedButtonUIElement<Image>
    {
        [SerializeField]
        private ExtendedButtonConditionalAppearance[] extendedButtonConditionalAppearance;
        /// <summary>
        /// Feeds this element's serialized appearances into the shared selection rule.
        /// </summary>
        public override void UpdateConditional(bool hover, bool interactable)
        {
            UpdateConditional(extendedButtonConditionalAppearance, hover, interactable);
        }
    }
}
