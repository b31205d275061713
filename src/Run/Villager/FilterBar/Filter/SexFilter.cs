/*
 * Bool filter on physical sex: Value true keeps villagers whose physical identity is female, and
 * false keeps the others, unless the base check already accepts them.
 */
using System;

namespace Kingdom.Run.Villager.FilterBar.Filter
{
    [Serializable]
    public class SexFilter : BoolFilter
    {
        protected override string ValueAtStartLabel => "Female At Start";

        public SexFilter(bool value) => Value = value;

        public override Filter DeepCopy() => new SexFilter(Value);
        public override bool IsVillagerMatching(Villager villager)
        {
            if (base.IsVillagerMatching(villager))
                return true;

            return villager.Identity.PhysicalIdentity.Female == Value;
        }
    }
}
