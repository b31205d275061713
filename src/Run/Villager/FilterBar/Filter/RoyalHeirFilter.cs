/*
 * Bool filter on heirship: Value true keeps villagers who can be designated heir of the title
 * linked to the current town's castle, and false keeps the rest. It reads the TownManager
 * singleton instance.
 */
using System;
using TPLib;

namespace Kingdom.Run.Villager.FilterBar.Filter
{
    [Serializable]
    public class RoyalHeirFilter : BoolFilter
    {
        protected override string ValueAtStartLabel => "Royal Heir At Start";

        public RoyalHeirFilter(bool value) => Value = value;

        public override Filter DeepCopy() => new RoyalHeirFilter(Value);
        public override bool IsVillagerMatching(Villager villager)
        {
            if (base.IsVillagerMatching(villager))
                return true;

            return Value == villager.Legacy.TitleHeredity.CanBeDesignatedHeir(TPSingleton<Town.TownManager>.Instance.BuildingOwner.Castle.LinkedHeritableTitle, true);
        }
    }
}
