/*
 * Base for villager sort orders; subclasses read the serialized ascending flag and return the
 * ordered array.
 */
using UnityEngine;

namespace Kingdom.Run.Villager.FilterBar.Order
{
    public abstract class VillagersOrdering
    {
        [SerializeField] private bool isAscendingOrder = true;

        protected bool IsAscendingOrder => isAscendingOrder;

        public abstract Villager[] OrderVillagers(Villager[] villagers);
    }
}
