/*
 * Villager group tied to one family; it accepts that family's members and takes its label from the
 * couple owner's last name. When no ordering is given, the filtered result puts the owner first
 * and the partner second. OrderAndFilter works on a copy and returns null when nothing matches or
 * the family has no couple owner.
 */
using Kingdom.Run.Family;
using System;
using System.Collections.Generic;
using System.Linq;
using TPLib.Localization;

namespace Kingdom.Run.Villager.FilterBar.VillagerGroups
{
    public class FamilyVillagerGroup : VillagerGroup
    {
        public Family.Family Family { get; set; }

        public override VillagerGroup Copy()
        {
            FamilyVillagerGroup copy = new FamilyVillagerGroup() { Family = this.Family };
            copy.AddRange(this);
            return copy;
        }

        public override string GetLabel()
        {
            return Localizer.Format("VillagerBar_VillagerGroupTitle_Family", Family.MarriedCouple.Owner.Identity.LastName);
        }

        public override bool IsVillagerCompatible(Villager villager)
        {
            // Without an assigned family, any villager whose own family lists other than exactly
            // one member is accepted.
            if (Family == null)
            {
                return villager.Family.GetVillagerList().Count != 1;
            }

            return Family.GetVillagerList().Contains(villager);
        }

        public override VillagerGroup OrderAndFilter(Filter.FiltersList filtersList, Order.VillagersOrdering villagersOrdering)
        {
            // Working on a copy leaves the registered group untouched by filtering and sorting.
            FamilyVillagerGroup newGroup = this.Copy() as FamilyVillagerGroup;
            List<Villager> list = newGroup.FindAll(filtersList.IsVillagerMatching);

            if (list.Count == 0)
            {
                return null;
            }

            if (villagersOrdering != null)
            {
                list = villagersOrdering.OrderVillagers(list.ToArray()).ToList();
            }
            else if (Family != null)
            {
                // Example: [child, partner, owner] becomes [owner, child, partner] after this
                // step, then [owner, partner, child] after the partner step.
                if (Family?.MarriedCouple?.Owner != null)
                {
                    if (list.Contains(Family?.MarriedCouple?.Owner))
                    {
                        list.Remove(Family?.MarriedCouple?.Owner);
                        list.Insert(0, Family?.MarriedCouple?.Owner);
                    }
                }
                if (Family?.MarriedCouple?.Partner != null)
                {
                    if (list.Contains(Family?.MarriedCouple?.Partner))
                    {
                        list.Remove(Family?.MarriedCouple?.Partner);

                        // Insert(1) needs at least one element; if the partner was alone, it is
                        // simply appended.
                        if (list.Count >= 1)
                        {
                            list.Insert(1, Family?.MarriedCouple?.Partner);
                        }
                        else
                        {
                            list.Add(Family?.MarriedCouple?.Partner);
                        }
                    }
                }
            }
            
            newGroup.Clear();
            newGroup.AddRange(list);

            // This is checked after filtering, so a group without a couple owner is dropped even
            // if some members matched.
            if (newGroup.Family?.MarriedCouple?.Owner == null)
            {
                return null;
            }

            return newGroup;
        }
    }
}
