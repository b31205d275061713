/*
 * Trait production data for a mentor; it adds a settable student count StudentNb, and the value
 * and trait are passed to the trait base.
 */
using Kingdom.Run.Villager.Trait;

namespace Kingdom.Run.Building.BuildingProduction.EffectData
{
    public class MentorTraitProductionEffectData : TraitProductionEffectData
    {
        public MentorTraitProductionEffectData(float newValues, Trait newTraits) : base(newValues, newTraits)
        {
        }
        
        public int StudentNb { get; set; }
    }
}
