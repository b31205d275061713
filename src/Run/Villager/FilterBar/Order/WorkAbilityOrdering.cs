/*
 * Sorts villagers by their work ability at the assigned Building, using a comparer built from that
 * building and the ascending flag. With no building, the array is returned as given.
 */
using Kingdom.Run.Building;
using Kingdom.Run.Villager.Work;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Villager.FilterBar.Order
{
    [Serializable]
    public class WorkAbilityOrdering : VillagersOrdering
    {
        public Building.Building Building { get; set; }

        public override Villager[] OrderVillagers(Villager[] villagers)
        {
            if (Building != null)
            {
                // Array.Sort reorders the passed array in place, and that same array is returned.
                Array.Sort(villagers, new WorkAbilityComparer(Building, IsAscendingOrder));
            }

            return villagers;
        }
        public class WorkAbilityComparer : Comparer<Villager>
        {
            private Building.Building building;
            private bool isAscending;

            public WorkAbilityComparer(Building.Building building, bool isAscending)
            {
                this.building = building;
                this.isAscending = isAscending;
            }

            public override int Compare(Villager villagerA, Villager villagerB)
            {
                if (building == null)
                {
                    return 0;
                }
                
                // With isAscending true the operands are swapped. Abilities of 5 for A and 3 for B
                // give 3.CompareTo(5) = -1, so A comes first.
                float abilityA = Work.Work.GetVillagerWorkAbility(building, isAscending ? villagerB : villagerA);
                return abilityA.CompareTo(Work.Work.GetVillagerWorkAbility(building, isAscending ? villagerA : villagerB));
            }
        }
    }
}
