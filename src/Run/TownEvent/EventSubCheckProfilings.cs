/*
 * Checks that the villagers in named actor slots of an event each have a given profiling
 * characteristic before an event content may trigger. Init copies the inspector array
 * refActorProfiles into ActorProfiles. LinkedEvent and LinkedContentId must be set before
 * IsProfilingsCheckValid looks up the sub-content. Each ActorProfile finds its slot's villager, or
 * the single candidate of a parent event that has no villagers yet, and hands that villager to its
 * Profiling.
 */
using FMODUnity;
using Framework;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Profiling;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using System;
using System.Linq;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.TownEvent
{
    [Serializable]
    public class EventSubCheckProfilings
    {
        #region Properties

        [field: SerializeField, ReadOnly]
        public ActorProfile[] ActorProfiles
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

        [SerializeField, Tooltip("All the targeted actors need to have the profile " +
            "to be able to trigger the event content.")]
        private ActorProfile[] refActorProfiles;

        #endregion

        #region Class Methods

        /// <summary>
        /// Shares the source's array reference. Init must still run to build ActorProfiles.
        /// </summary>
        public void Copy(EventSubCheckProfilings checkProfilingsToCopy)
        {
            refActorProfiles = checkProfilingsToCopy.refActorProfiles;
        }

        /// <summary>
        /// Builds a new array that holds the same ActorProfile objects. refActorProfiles must not
        /// be null.
        /// </summary>
        public void Init()
        {
            ActorProfiles = new ActorProfile[refActorProfiles.Length];
            for (int i = 0; i < ActorProfiles.Length; i++)
            {
                ActorProfiles[i] = refActorProfiles[i];
            }
        }

        /// <summary>
        /// A null or empty ActorProfiles passes. Otherwise every actor must have its
        /// characteristic, and All stops at the first actor that lacks it.
        /// </summary>
        public bool IsProfilingsCheckValid()
        {
            if (ActorProfiles.IsNullOrEmpty())
            {
                return true;
            }
            // A missing event, sub-content table or key is logged and fails instead of throwing on
            // the lookup below.
            if (LinkedEvent == null || LinkedEvent.AllSubContents == null || 
                LinkedEvent.AllSubContents.ContainsKey(LinkedContentId) == false)
            {
                TPSingleton<TownManager>.Instance.EventOwner.LogError("A EventSubCheckProfilings is not linked to an " +
                    "Event or can not find the link to the sub-event (looking for " + LinkedContentId + ")", CLogLevel.INFO);
                return false;
            }

            return ActorProfiles.All(actorProfile => 
                actorProfile.HasCharacteristic(LinkedEvent.AllSubContents[LinkedContentId]));
        }

        #endregion

        #region Nested Classes

        [Serializable]
        public class ActorProfile
        {
            #region Properties

            public ActorId ActorId => actorId;

            public Profiling Profiling => profiling;

            #endregion

            #region Inspector Fields

            [SerializeField]
            private ActorId actorId;

            /// <summary>
            /// SerializeReference keeps the concrete Profiling subclass chosen in the inspector.
            /// </summary>
            [SerializeField, SerializeReference]
            private Profiling profiling;

            #endregion

            #region Class Methods

            /// <summary>
            /// Fails when the slot is missing or no villager can be found. Otherwise the answer
            /// comes from Profiling.
            /// </summary>
            public bool HasCharacteristic(EventContent eventContent)
            {
                if (eventContent.Event.Slots == null || !eventContent.Event.Slots.ContainsKey(ActorId))
                {
                    TPSingleton<TownManager>.Instance.EventOwner.LogError($"The event content {eventContent.Id}" +
                        $" profilings check is targeting the slot {ActorId} but can not find it.", CLogLevel.INFO);
                    return false;
                }

                Villager.Villager targetVillager = eventContent.Event.Slots[ActorId].Villager;

                // try to see if we are checking on the parent event that does not have populated villagers yet
                // so we look for a candidate to be our target
                if (targetVillager == null && eventContent.Id == eventContent.Event.Id && 
                    eventContent.Event.SlotsCandidates.ContainsKey(ActorId) && eventContent.Event.SlotsCandidates[ActorId].Count==1)
                {
                    targetVillager = eventContent.Event.SlotsCandidates[ActorId][0];
                }

                // Short-circuits on a null villager, so Profiling is only asked about a real one.
                // A parent event with two candidates therefore fails.
                return targetVillager != null && Profiling.HasCharacteristic(targetVillager);
            }

            #endregion
        }

        #endregion
    }
}
