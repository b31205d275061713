/*
 * Bool filter on housing: with Value true it keeps villagers whose family has a Liveable, and with
 * false those whose family's Liveable is null.
 */
using System;

namespace Kingdom.Run.Villager.FilterBar.Filter
{
    [Serializable]
    public class HouseFilter : BoolFilter
    {
        protected override string ValueAtStartLabel => "Housed At Start";

        public HouseFilter(bool value) => Value = value;

        public override Filter DeepCopy() => new HouseFilter(Value);
        public override bool IsVillagerMatching(Villager villager)
        {
            if (base.IsVillagerMatching(villager))
                return true;

            return Value == (villager.Family.Liveable != null);
        }
    }
}
