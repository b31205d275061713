/*
 * Contract for sources that supply the production effect data for a worker slot in a building,
 * given whether the conditions were met.
 */
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Villager;

namespace Kingdom.Run.Building.BuildingProduction
{
    public interface IProductionEffectDataContainer
    {
        ProductionEffectData[] GetProductionEffectData(WorkerSlot workerSlot, Building building,  bool conditionsHaveBeenMet);
    }
}
