/*
 * Plays the attached particle system while the builder has at least one assigned ticket and stops
 * it when the count drops back to zero. It reacts only to the builder's assigned-tickets event.
 * The previous-state flag makes Play and Stop happen only on a switch between none and some, not
 * on every count change.
 */
using UnityEngine;

using TPLib;

using Kingdom.Run.Town;

namespace Kingdom.Run.Building.Display
{
    [RequireComponent(typeof(ParticleSystem))]
    public class BuilderParticlePlayer : MonoBehaviour
    {
        private ParticleSystem builderParticleSystem;

        /// <summary>
        /// Starts false, which matches the Stop in Start, so the first event with a nonzero count
        /// triggers Play.
        /// </summary>
        private bool previousHasSomeAssignedTickets;

        private void PlayParticleSystem()
        {
            bool hasSomeAssignedTickets = TownManager.Instance.BuildingOwner.Builder.AssignedTickets > 0;

            if (hasSomeAssignedTickets != previousHasSomeAssignedTickets)
            {
                if (hasSomeAssignedTickets)
                    builderParticleSystem.Play();
                else
                    builderParticleSystem.Stop();

                previousHasSomeAssignedTickets = hasSomeAssignedTickets;
            }
        }
        private void OnDestroy()
        {
            if (TownManager.Exist())
            {
                TownManager.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged -= PlayParticleSystem;
            }
        }

        private void Start()
        {
            builderParticleSystem = GetComponent<ParticleSystem>();
            // Stopped before subscribing so a system that plays on awake stays idle until tickets
            // are assigned.
            builderParticleSystem.Stop();
            TownManager.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged += PlayParticleSystem;
        }
    }
}
