/*
 * Holds the conditions attached to an event and evaluates them together. Init builds per-event
 * clones through CreateInstance, Copy and Init, taken from refConditions or, when that is null,
 * from the linked event's RefConditions. AreConditionsMet then walks those clones and logs through
 * TownManager's EventOwner. Init has to run before AreConditionsMet, because Conditions stays null
 * until then.
 */
namespace Kingdom.Run.TownEvent.EventCondition
{
    using Kingdom.Run.Town;
    using TPLib;
    using TPLib.Log;
    using UnityEngine;
    using UnityEngine.Serialization;

    [System.Serializable]
    public class EventConditions
    {
        /// <summary>
        /// Template conditions; SerializeReference lets the array hold the different EventCondition
        /// subclasses.
        /// </summary>
        [SerializeField]
        [SerializeReference]
        private EventCondition[] refConditions;

        /// <summary>
        /// Event that owns these conditions; it supplies the Id and instance id for the logs and is
        /// the fallback template source in Init.
        /// </summary>
        private Kingdom.Run.TownEvent.Event linkedEvent;

        public EventConditions(Kingdom.Run.TownEvent.Event linkedEvent)
        {
            this.linkedEvent = linkedEvent;
        }

        /// <summary>
        /// Gets the event conditions.
        /// </summary>
        public EventCondition[] Conditions { get; private set; }

        /// <summary>
        /// Checks if all conditions for this event have been met.
        /// </summary>
        /// <returns>True if all conditions are met, false otherwise.</returns>
        public virtual bool AreConditionsMet()
        {
            // A null Conditions, e.g. before Init or with no templates anywhere, passes the check
            // and returns true.
            if (this.Conditions != null)
            {
                // Stops at the first failing condition: with three conditions where the second
                // fails, the third is never evaluated and logs nothing.
                for (var i = 0; i < this.Conditions.Length; i++)
                {
                    if (!this.Conditions[i].IsConditionMet())
                    {
                        TownManager.Instance.EventOwner.Log(
                            $"The condition {this.Conditions[i].GetType()} in {this.linkedEvent.Id}{this.linkedEvent.GetInstanceID()} is not met.",
                            CLogLevel.Important);

                        return false;
                    }
                }
            }

            TownManager.Instance.EventOwner.Log($"All {this.linkedEvent.Id}{this.linkedEvent.GetInstanceID()} event conditions are met, trying to find some villagers for the slots...", CLogLevel.Important);
            return true;
        }

        /// <summary>
        /// Copies conditions from another trigger conditions instance.
        /// </summary>
        /// <param name="conditionsToCopy">The conditions instance to copy from.</param>
        public void Copy(EventConditions conditionsToCopy)
        {
            // Shares the template array reference rather than cloning it; the per-event copies are
            // made only when Init runs.
            this.refConditions = conditionsToCopy.refConditions;
        }

        /// <summary>
        /// Initializes the conditions array.
        /// </summary>
        public virtual void Init()
        {
            if (this.refConditions != null)
            {
                this.Conditions = new EventCondition[this.refConditions.Length];
                for (var i = 0; i < this.Conditions.Length; i++)
                {
                    // Each template is cloned so runtime state lives in a fresh instance and the
                    // templates stay untouched; every element must be non-null.
                    this.Conditions[i] = this.refConditions[i].CreateInstance();
                    this.Conditions[i].Copy(this.refConditions[i]);
                    this.Conditions[i].Init();
                }
            }
            else
            {
                if (linkedEvent.RefConditions != null)
                {
                    this.Conditions = new EventCondition[linkedEvent.RefConditions.Length];
                    for (var i = 0; i < this.Conditions.Length; i++)
                    {
                        this.Conditions[i] = linkedEvent.RefConditions[i].CreateInstance();
                        this.Conditions[i].Copy(linkedEvent.RefConditions[i]);
                        this.Conditions[i].Init();
                    }
                }
            }
        }
    }
}
