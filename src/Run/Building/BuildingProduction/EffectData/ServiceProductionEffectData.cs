/*
 * Production effect data tied to one service that is fixed at construction, with amount-with-bonus
 * and cost-with-bonus values that keep their defaults until a caller sets them.
 */
using Kingdom.Run.Resource;
using Kingdom.Run.Service;

namespace Kingdom.Run.Building.BuildingProduction.EffectData
{
    public class ServiceProductionEffectData : ProductionEffectData
    {
        public Service.Service Service { get; }
        public ResourceAmountWithBonus ResourceAmountWithBonus{ get; set; }
        public ResourceCostWithBonus ResourceCostWithBonus { get; set; }

        public ServiceProductionEffectData(float newValue, Service.Service service) : base(newValue)
        {
            this.Service = service;
        }
    }
}
