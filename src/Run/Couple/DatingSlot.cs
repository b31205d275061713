/*
 * Holds one villager for dating and keeps a two-way link: the villager's DatingSlot points back at
 * the slot holding it. Moving a villager into this slot first empties whichever dating slot held
 * it before. IsDating reports a partner only while a potential couple that includes this slot's
 * villager exists and dating scenes are playing. Saving records the villager id plus whether the
 * villager is in town, and loading uses that flag to choose where to look the villager up.
 */
using Framework.Save;
using Kingdom.Run.Couple.DatingScene;
using Kingdom.Run.Neighbourhood;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Slot;
using UnityEngine;

namespace Kingdom.Run.Couple
{
    public class DatingSlot : VillagerSlot, ISerializable
    {
        public class DatingSlotSerialized : VillagerSlotSerialized
        {
            public bool IsInTown { get; set; }
        }
        
        public override void ChangeVillager(Run.Villager.Villager newVillager)
        {
            // If it's the same villager
            if (newVillager == Villager)
            {
                // Reassigning the same villager skips all relinking and only re-raises the change
                // notification, and only for a villager that is not in town.
                if (newVillager != null && !newVillager.IsInTown)
                    TriggerOnVillagerChanged();
                return;
            }

            if (Villager != null)
            {
                Villager.DatingSlot = null;
            }

            if (newVillager != null)
            {
                // Emptying the villager's previous slot keeps each villager in at most one dating
                // slot. That nested call clears the old back-link before it is pointed at this
                // slot.
                newVillager.DatingSlot?.ChangeVillager(null);
                newVillager.DatingSlot = this;
            }

            base.ChangeVillager(newVillager);
        }

        
        public override void Init()
        {
        }
        
        /// <summary>
        /// Returns null when the slot is empty, no potential couple exists, the couple does not
        /// include this villager or no scenes are playing. Otherwise it returns the partner.
        /// </summary>
        public Run.Villager.Villager IsDating()
        {
            if (Villager == null || DatingSpace.Instance.PotentialCouple == null || !DatingSpace.Instance.PotentialCouple.IsInCouple(Villager) || !DatingScenesPlayer.Instance.AreScenesPlaying)
                return null;
            return DatingSpace.Instance.PotentialCouple.GetPartner(Villager);
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            // Null or any other data type empties the slot instead of restoring a villager.
            if (!(serializedData is DatingSlotSerialized playerCurrencySerialized))
            {
                ChangeVillager(null);
                return;
            }

            Run.Villager.Villager villager = null;

            // If playerCurrencySerialized has an id to get the villager from
            if (playerCurrencySerialized.VillagerId != null)
            {
                // In-town villagers are found by id in the town's villager history, and others in
                // the neighbourhood dating pool. A missing entry in either leaves the slot empty.
                if (playerCurrencySerialized.IsInTown)
                {
                    villager = TownManager.Instance.VillagerOwner.VillagersHistory.Find(a =>
                        a.Id == playerCurrencySerialized.VillagerId);
                }
                else villager = NeighbourhoodManager.Instance.NeighbourOwner.DatingPool.GetNeighbour(playerCurrencySerialized.VillagerId)?.Villager;
            }

            // Finally, assign the villager of the id or null
            ChangeVillager(villager);
        }

        public override ISerializedData Serialize()
        {
            return new DatingSlotSerialized
            {
                IsInTown = Villager != null && Villager.IsInTown,
                VillagerId = Villager != null
                    ? Villager.Id
                    : null
            };
        }
    }
}
