/*
 * A ProductionEffectData subtype that only forwards its integer value to the base constructor and
 * adds no behaviour of its own.
 */
using Kingdom.Run.Building.BuildingProduction.EffectData;
using TPLib;



namespace Kingdom.Run.Building.BuildingProduction
{
    public class RelationProductionEffectData : ProductionEffectData
    {

        public RelationProductionEffectData (int newValues) : base (newValues)
        {


        }


    }
}
