namespace Kingdom.Run.TownEvent.EventCondition
{
    using TPLib;
    using UnityEngine;
    using UnityEngine.Serialization;

    /// <summary>
    /// Base abstract class for defining conditions that can determine if a game event
    /// should be triggered.
    /// </summary>
    [System.Serializable]
    public abstract class EventCondition
    {
        /// <summary>
        /// Checks whether this specific condition is met for the given game state or context.
        /// </summary>
        /// <returns>True if the condition is met, false otherwise.</returns>
        public abstract bool IsConditionMet();

        /// <summary>
        /// Copies the data from another condition of the same type.
        /// </summary>
        /// <param name="conditionToCopy"> The condition instance whose data should be copied.</param>
        public abstract void Copy(EventCondition conditionToCopy);

        /// <summary>
        /// Creates a new instance of the same condition type.
        /// </summary>
        public abstract EventCondition CreateInstance();

        /// <summary>
        /// Called by the parent EventConditions to initialize the condition linked to an event.
        /// </summary>
        public abstract void Init();

        /// <summary>
        /// Gets the localized text for this event condition.
        /// </summary>
        /// <returns>A string containing the localized text.</returns>
        public virtual string GetLocalizedTextForEventTooltip()
        {
            // Conditions with no tooltip line return an empty string.
            return string.Empty;
        }
    }
}
