/*
 * Adds change notification to a condition. Subclasses attach to game events in AddListener, drop
 * them in RemoveListener, and push results through OnConditionMetChanged.
 */
using System;

namespace Kingdom.Run.Tutorial.TutorialCondition
{
    public abstract class TutorialConditionWithListener : TutorialCondition
    {
        /// <summary>
        /// Starts with an empty delegate, so raising it with no subscribers does not throw.
        /// </summary>
        public event Action<bool> OnConditionMetChanged = delegate { };

        public abstract void AddListener();
        
        public abstract void RemoveListener();
        
        public virtual void TriggerOnConditionMetChanged(bool isConditionMet)
        {
            OnConditionMetChanged(isConditionMet);
        }

        protected virtual void CheckConditionChanged()
        {
            TriggerOnConditionMetChanged(IsConditionMet());
        }
    }
}
