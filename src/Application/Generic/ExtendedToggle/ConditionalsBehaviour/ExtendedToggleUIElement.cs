/*
 * Chooses one option for the current hover and on state and applies it to every target. An option
 * qualifies when its flags include the current hover flag or the current on flag. Among qualifying
 * options, the first that matches both flags wins, then the first that matches the on flag, then
 * the first that matches the hover flag. An option flagged exactly None is used only when no
 * option qualifies.
 */
using System.Collections.Generic;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour
{
    public abstract class ExtendedToggleUIElement<T> where T: Component
    {
        [SerializeField] private  T[] targets;
        protected T[] Targets => targets;
        

        /// <summary>
        /// Each concrete element implements this by passing its own option array to the overload
        /// below.
        /// </summary>
        public abstract void UpdateConditional(bool hover, bool isOn);

        /// <summary>
        /// Options are scanned in array order, so within each tier the earliest entry wins. If no
        /// option qualifies and none is flagged None, no target is touched and each keeps what the
        /// previous call applied.
        /// </summary>
        public virtual void UpdateConditional(ExtendedToggleConditionalObject<T>[] conditionalObjects, bool hover, bool isOn)
        {
            ExtendedToggleConditionalObject<T> noneConditional = null;
            List<ExtendedToggleConditionalObject<T>> validConditionalPosition = new List<ExtendedToggleConditionalObject<T>>();
            foreach (ExtendedToggleConditionalObject<T> conditionalObject in conditionalObjects)
            {
                if ( conditionalObject.Conditions.HasFlag(hover ? ExtendedToggleConditions.Hover : ExtendedToggleConditions.NotHover)
                    || 
                     conditionalObject.Conditions.HasFlag(isOn ? ExtendedToggleConditions.IsOn : 
                         ExtendedToggleConditions.NotIsOn))
                    validConditionalPosition.Add(conditionalObject);
                
                // The last option with no flags becomes the fallback. It is matched by equality
                // with None, not by HasFlag.
                if (conditionalObject.Conditions == ExtendedToggleConditions.None)
                {
                    noneConditional = conditionalObject;
                }
            }
            if (validConditionalPosition.Count == 0 && noneConditional != null)
            {
                Targets.ForEach(x => noneConditional.ApplyBehaviour(x));
                return;
            }
            
            // Get any conditional position that have both required
            ExtendedToggleConditions fullCondition = ExtendedToggleConditions.None;
            // For example, hovered and off gives Hover plus NotIsOn, so an option flagged with
            // both wins over options flagged only NotIsOn or only Hover.
            fullCondition |= hover ? ExtendedToggleConditions.Hover : ExtendedToggleConditions.NotHover;
            fullCondition |= isOn ? ExtendedToggleConditions.IsOn : ExtendedToggleConditions.NotIsOn; 
            
            ExtendedToggleConditionalObject<T> fullConditionalPosition =
                validConditionalPosition.Find(x => x.Conditions.HasFlag(fullCondition));
            if (fullConditionalPosition != null)
            {
                Targets.ForEach(x => fullConditionalPosition.ApplyBehaviour(x));
                return;
            }

            // if any condition met, get any conditional position that have isOn
            ExtendedToggleConditionalObject<T> isOnConditionalPosition =
                validConditionalPosition.Find(x => x.Conditions.HasFlag(isOn ? ExtendedToggleConditions.IsOn : ExtendedToggleConditions.NotIsOn));
            if (isOnConditionalPosition != null)
            {
                Targets.ForEach(x => isOnConditionalPosition.ApplyBehaviour(x));
                return;
            }

            // if none of any condition met, get any conditional position which is validate only by hover
            ExtendedToggleConditionalObject<T> isHoverConditionalPosition =
                validConditionalPosition.Find(x => x.Conditions.HasFlag(hover ? ExtendedToggleConditions.Hover : ExtendedToggleConditions.NotHover));
            // Reaching this point means that no qualifying option carries the current on flag.
            if (isHoverConditionalPosition != null)
            {
                Targets.ForEach(x => isHoverConditionalPosition.ApplyBehaviour(x));
            }
        }
    }
}
