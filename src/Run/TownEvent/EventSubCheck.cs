/*
 * Holds one authored alternative for an event's content: a weight plus optional outside
 * conditions, actor profiling and villager connection checks. Copy takes the authored parts from a
 * reference, Init builds working copies bound to LinkedEvent and LinkedContentId, and IsCheckValid
 * passes only when every part that exists passes.
 */
using System;
using Kingdom.Run.Town;
using Kingdom.Run.TownEvent.EventCondition;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.TownEvent
{
    [Serializable]
    public class EventSubCheck
    {
        /// <summary>
        /// The inspector limits the value to the range 0 to 1000.
        /// </summary>
        [SerializeField, Range(0, 1000), Tooltip("Define whether a weight for a random pick or a priority depending on the choice Sort Mode.")]
        private int refWeight = 1;
        [SerializeField, SerializeReference, Tooltip("Outside conditions like resource value etc.")]
        EventConditions refSubEventConditions;
        [SerializeField, SerializeReference, Tooltip("Specific conditions on an actor profile, like having a trait etc.")]
        EventSubCheckProfilings refSubEventProfiling;
        [SerializeField, SerializeReference, Tooltip("Specific conditions between two villagers, like ActorA needs to be married to ActorB.")]
        EventSubCheckConnections refSubEventConnections;

        public string LinkedContentId { get; set; }
        public Event LinkedEvent { get; set; }
        public EventConditions SubEventConditions { get; private set; }
        public EventSubCheckConnections SubEventConnections { get; private set; }
        public EventSubCheckProfilings SubEventProfiling { get; private set; }
        public int Weight => refWeight;

        /// <summary>
        /// Shares the reference's authored objects; Init later builds the working copies from them.
        /// </summary>
        public void Copy(EventSubCheck subCheckToCopy)
        {
            refWeight = subCheckToCopy.refWeight;
            refSubEventConditions = subCheckToCopy.refSubEventConditions;
            refSubEventProfiling = subCheckToCopy.refSubEventProfiling;
            refSubEventConnections = subCheckToCopy.refSubEventConnections;
        }

        /// <summary>
        /// LinkedEvent and LinkedContentId must be set before this runs, since they are handed to
        /// each working copy. A null reference part leaves its working copy null.
        /// </summary>
        public void Init()
        {
            // Init conditions
            if (refSubEventConditions != null)
            {
                SubEventConditions = new(LinkedEvent);
                SubEventConditions.Copy(refSubEventConditions);
                SubEventConditions.Init();
            }
            // Init profiling
            if (refSubEventProfiling != null)
            {
                SubEventProfiling = new();
                SubEventProfiling.Copy(refSubEventProfiling);
                SubEventProfiling.LinkedEvent = LinkedEvent;
                SubEventProfiling.LinkedContentId = LinkedContentId;
                SubEventProfiling.Init();
            }
            // Init connections
            if (refSubEventConnections != null)
            {
                SubEventConnections = new();
                SubEventConnections.Copy(refSubEventConnections);
                SubEventConnections.LinkedEvent = LinkedEvent;
                SubEventConnections.LinkedContentId = LinkedContentId;
                SubEventConnections.Init();
            }
        }

        /// <summary>
        /// Parts left null count as passed; the checks run in the order conditions, profiling,
        /// connections, and stop at the first failure.
        /// </summary>
        public bool IsCheckValid()
        {
            TPSingleton<TownManager>.Instance.EventOwner.Log($"Starting the sub-check of {LinkedContentId}.", CLogLevel.Verbose);
            bool isSubCheckValid = (SubEventConditions == null || SubEventConditions.AreConditionsMet()) && (SubEventProfiling == null || SubEventProfiling.IsProfilingsCheckValid()) && (SubEventConnections == null || SubEventConnections.IsConnectionsCheckValid());
            TPSingleton<TownManager>.Instance.EventOwner.Log($"The sub-check of {LinkedContentId} {(isSubCheckValid ? "succeed" : "failed")}.", CLogLevel.Verbose);

            return isSubCheckValid;
        }
    }
}
