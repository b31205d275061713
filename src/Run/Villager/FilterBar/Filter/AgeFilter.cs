/*
 * Boolean filter on age: when enabled, a villager matches if Value equals whether they are not yet
 * adult, so true keeps children and false keeps adults.
 */
using System;

namespace Kingdom.Run.Villager.FilterBar.Filter
{
    [Serializable]
    public class AgeFilter : BoolFilter
    {
        public AgeFilter(bool value)
        {
            Value = value;
        }

        protected override string ValueAtStartLabel => "Child At Start";

        public override Filter DeepCopy()
        {
            return new AgeFilter(Value);
        }

        public override bool IsVillagerMatching(Villager villager)
        {
            if (base.IsVillagerMatching(villager))
            {
                return true;
            }

            // Example: with Value true, an adult gives true == false, so the adult is rejected.
            return Value == !villager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult;
        }
    }
}
