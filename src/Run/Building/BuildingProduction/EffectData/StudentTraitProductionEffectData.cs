/*
 * Trait production data for students that adds a settable Label and a HasValue flag, which start
 * as null and false until assigned.
 */
using Kingdom.Run.Villager.Trait;

namespace Kingdom.Run.Building.BuildingProduction.EffectData
{
    public class StudentTraitProductionEffectData : TraitProductionEffectData
    {
        public StudentTraitProductionEffectData(float newValues, Trait newTraits) : base(newValues, newTraits)
        {
        }

        public string Label { get; set; }
        public bool HasValue { get; set; }
    }
}
