/*
 * Worker slot for noble buildings. It keeps a typed reference to its building, refuses free
 * quitting while that building is producing, and skips refreshes of resource production.
 */
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Villager;
using System.Linq;
using UnityEngine;

namespace Kingdom.Run.Building
{
    public class NobleWorkerSlot : WorkerSlot
    {
        public NobleBuilding NobleBuilding { get; }
        public NobleWorkerSlot(Building newBuilding) : base (newBuilding)
        {
            NobleBuilding = newBuilding as NobleBuilding;
        }

        public override bool CanFreelyQuit()
        {
            return base.CanFreelyQuit() && !NobleBuilding.IsProducing;
        }

        /// <summary>
        /// A villager moving in is first removed from any attendee slot of the same building, so no
        /// villager is both worker and attendee.
        /// </summary>
        public override void ChangeVillager(Villager.Villager newVillager)
        {
            // from worker to attendee transfer (worker becoming attendee)
            if (newVillager != null)
            {
                var attendeeSlot = NobleBuilding.AttendeeSlots.FirstOrDefault(slot => slot.Villager != null && slot.Villager == newVillager);
                attendeeSlot?.ChangeVillager(null);
            }

            base.ChangeVillager(newVillager);
        }

        // nobles do not need to refresh at all
        protected override void RefreshResourceProductions()
        {
        }

        public override BuildingSlot CreateInstance(Building building)
        {
            return new NobleWorkerSlot(building);
        }
    }
}
