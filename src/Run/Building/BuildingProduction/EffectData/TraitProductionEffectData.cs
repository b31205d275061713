/*
 * Production effect data that binds a trait, fixed at construction, to the base value; the mentor
 * and student variants derive from it.
 */
using Kingdom.Run.Villager.Trait;

namespace Kingdom.Run.Building.BuildingProduction.EffectData
{
    public class TraitProductionEffectData : ProductionEffectData
    {
        public TraitProductionEffectData(float newValues, Trait newTraits) : base(newValues)
        {
            Trait = newTraits;
        }
        
        public Trait Trait { get; }
    }
}
