/*
 * Base for villager groups, each a list of villagers with a label, a membership test and a copy
 * method. OrderAndFilter builds a filtered copy, ordered when an ordering is given. It returns
 * null when no villager passes, so callers must check for null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Kingdom.Run.Villager.FilterBar.VillagerGroups
{
    public abstract class VillagerGroup : List<Villager>
    {
        public abstract string GetLabel();
        public abstract bool IsVillagerCompatible(Villager villager);
        public abstract VillagerGroup Copy();
        public virtual VillagerGroup OrderAndFilter(Filter.FiltersList filtersList, Order.VillagersOrdering villagersOrdering)
        {
            VillagerGroup newGroup = this.Copy();
            List<Villager> list = newGroup.FindAll(filtersList.IsVillagerMatching);
            
            if (list.Count == 0)
            {
                return null;
            }

            if (villagersOrdering != null)
            {
                list = villagersOrdering.OrderVillagers(list.ToArray()).ToList();
            }
            
            newGroup.Clear();
            newGroup.AddRange(list);

            return newGroup;
        }
    }
}
