/*
 * Checks whether the villagers in an event's actor slots satisfy slot-to-slot connection rules
 * before a sub-content may trigger. Init moves the inspector entries from refActorConnections into
 * ActorConnections. LinkedEvent and LinkedContentId must be set before IsConnectionsCheckValid
 * runs, because it looks the sub-content up in LinkedEvent.AllSubContents. Each
 * SubEventActorConnections finds one slot's villager, or the only candidate of a parent event that
 * has no villagers yet, and asks every EventSlotConnection in its list whether it holds against
 * the event's slots.
 */
using FMODUnity;
using Framework;
using Kingdom.Run.Town;
using Kingdom.Run.TownEvent.EventSlotConnection;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.TownEvent
{
    [Serializable]
    public class EventSubCheckConnections
    {
        #region Properties

        /// <summary>
        /// Set by Init. A null or empty array makes IsConnectionsCheckValid pass with nothing to
        /// check.
        /// </summary>
        [field: SerializeField, ReadOnly]
        public SubEventActorConnections[] ActorConnections
        {
            get;
            private set;
        }

        public string LinkedContentId
        {
            get;
            set;
        }

        public Event LinkedEvent
        {
            get;
            set;
        }

        #endregion

        #region Inspector Fields

        [SerializeField, Tooltip("All the targeted actors need to have the right connections " +
            "to be able to trigger the event content.")]
        private SubEventActorConnections[] refActorConnections;

        #endregion

        #region Class Methods

        /// <summary>
        /// Takes the source's inspector array by reference, so both checks share one array. Init
        /// must still run afterwards to build ActorConnections.
        /// </summary>
        public void Copy(EventSubCheckConnections checkConnectionsToCopy)
        {
            refActorConnections = checkConnectionsToCopy.refActorConnections;
        }

        /// <summary>
        /// Builds a new array that holds the same SubEventActorConnections objects, without
        /// duplicating them. refActorConnections must not be null here.
        /// </summary>
        public void Init()
        {
            ActorConnections = new SubEventActorConnections[refActorConnections.Length];
            for (int i = 0; i < ActorConnections.Length; i++)
            {
                ActorConnections[i] = refActorConnections[i];
            }
        }

        public bool IsConnectionsCheckValid()
        {
            if(ActorConnections.IsNullOrEmpty())
            {
                return true;
            }

            // A missing event, sub-content table or key is logged and fails the check instead of
            // throwing on the lookup below.
            if (LinkedEvent == null || LinkedEvent.AllSubContents == null || 
                !LinkedEvent.AllSubContents.ContainsKey(LinkedContentId))
            {
                TPSingleton<TownManager>.Instance.EventOwner.LogError("A EventSubCheckProfilings is not linked to an " +
                    "Event or can not find the link to the sub-event (looking for " + LinkedContentId + ")", CLogLevel.INFO);
                return false;
            }

            // All stops at the first actor whose connections fail. With three entries where the
            // second fails, the third is never evaluated.
            return ActorConnections.All(actorConnection => 
                actorConnection.AreRelativeConnectionsMet(LinkedEvent.AllSubContents[LinkedContentId]));
        }

        #endregion

        #region Nested Classes

        /// <summary>
        /// One actor slot, named by ActorId, and the connection rules that its villager must
        /// satisfy.
        /// </summary>
        [Serializable]
        public class SubEventActorConnections
        {
            #region Properties

            public ActorId ActorId => actorId;

            public List<EventSlotConnection.EventSlotConnection> Connections => connections;

            #endregion

            #region Inspector Fields

            [SerializeField]
            private ActorId actorId;

            /// <summary>
            /// SerializeReference lets the list hold EventSlotConnection subclasses, each keeping
            /// its concrete type.
            /// </summary>
            [SerializeField, SerializeReference]
            private List<EventSlotConnection.EventSlotConnection> connections;

            #endregion

            #region Class Methods

            /// <summary>
            /// An empty connection list passes at once. Otherwise the slot's villager must be found
            /// and every connection must hold for it.
            /// </summary>
            public bool AreRelativeConnectionsMet(EventContent eventContent)
            {
                if (connections.IsNullOrEmpty()) 
                { 
                    return true; 
                }

                // A slot the event lacks is logged and fails, instead of throwing on the indexer
                // below.
                if (eventContent.Event.Slots == null || !eventContent.Event.Slots.ContainsKey(ActorId))
                {
                    TPSingleton<TownManager>.Instance.EventOwner.LogError($"The event content {eventContent.Id}" +
                        $" connections check is targeting the slot {ActorId} but can not find it.", CLogLevel.INFO);
                    return false;
                }

                Villager.Villager targetVillager = eventContent.Event.Slots[ActorId].Villager;

                // try to see if we are checking on the parent event that does not have populated villagers yet
                // so we look for a candidate to be our target
                if (targetVillager == null && eventContent.Id == eventContent.Event.Id &&
                    eventContent.Event.SlotsCandidates.ContainsKey(ActorId) && eventContent.Event.SlotsCandidates[ActorId].Count == 1)
                {
                    targetVillager = eventContent.Event.SlotsCandidates[ActorId][0];
                }

                // Reached when the slot is empty on a sub-content, or when the parent event has
                // zero or several candidates. For example, two candidates leave the target
                // unknown, so the check fails.
                if (targetVillager == null)
                {
                    return false;
                }

                // Stops at the first unmet connection.
                foreach (var connection in connections)
                {
                    if (!connection.IsRelativeConditionMet(targetVillager, eventContent.Event.Slots))
                    {
                        return false;
                    }
                }

                return true;
            }

            #endregion
        }

        #endregion
    }
}
