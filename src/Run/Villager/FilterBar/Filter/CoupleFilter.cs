/*
 * Boolean filter on marriage: when enabled, a villager matches if Value equals whether their
 * married couple is married and they are its owner or partner.
 */
using System;

namespace Kingdom.Run.Villager.FilterBar.Filter
{
    [Serializable]
    public class CoupleFilter : BoolFilter
    {
        public CoupleFilter(bool value)
        {
            Value = value;
        }

        protected override string ValueAtStartLabel => "Married At Start";

        public override Filter DeepCopy()
        {
            return new CoupleFilter(Value);
        }

        public override bool IsVillagerMatching(Villager villager)
        {
            if (base.IsVillagerMatching(villager))
            {
                return true;
            }

            // Example: with Value false, a villager is kept if the couple is not married or the
            // villager is neither its owner nor its partner.
            return Value == (villager.Family.MarriedCouple.IsMarried() &&
                             (villager.Family.MarriedCouple.IsOwner(villager) || villager.Family.MarriedCouple.IsPartner(villager)));
        }
    }
}
