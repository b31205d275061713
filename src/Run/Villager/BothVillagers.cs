/*
 * Holds a pair of villagers and answers, using ==, whether a villager belongs to it and which one
 * is the other.
 */
using UnityEngine;

namespace Kingdom.Run.Villager
{
    public class BothVillagers
    {
        public Villager VillagerA { get; set; }
        public Villager VillagerB { get; set; }

        public BothVillagers(Villager villagerA, Villager villagerB)
        {
            VillagerA = villagerA;
            VillagerB = villagerB;
        }

        public bool Contains(Villager villager)
        {
            return VillagerA == villager || VillagerB == villager;
        }

        /// <summary>
        /// Anything other than VillagerA, including a villager outside the pair, yields VillagerA.
        /// </summary>
        public Villager GetOtherVillager(Villager workerSlotVillager)
        {
            return workerSlotVillager != VillagerA ? VillagerA : VillagerB;
        }
    }
}
