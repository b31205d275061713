/*
 * Bool filter on employment: a villager matches when it is not a baby and whether it has a
 * building slot equals Value, so babies match neither setting unless the base check accepts them.
 */
using System;
using Kingdom.Run.Villager.Identity;

namespace Kingdom.Run.Villager.FilterBar.Filter
{
    [Serializable]
    public class WorkFilter : BoolFilter
    {
        protected override string ValueAtStartLabel => "Employed At Start";

        public WorkFilter(bool value) => Value = value;

        public override Filter DeepCopy() => new WorkFilter(Value);
        public override bool IsVillagerMatching(Villager villager)
        {
            if (base.IsVillagerMatching(villager))
                return true;

            return villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId != AgeStepId.Baby && (Value == (villager.BuildingSlot != null));
        }
    }
}
