/*
 * Production effect data tied to one resource that is fixed at construction, with
 * amount-with-bonus and cost-with-bonus values that keep their defaults until a caller sets them.
 */
using Kingdom.Run.Resource;

namespace Kingdom.Run.Building.BuildingProduction.EffectData
{
    public class ResourceProductionEffectData : ProductionEffectData
    {
        public Resource.Resource Resource { get; }
        public ResourceAmountWithBonus ResourceAmountWithBonus{ get; set; }
        public ResourceCostWithBonus ResourceCostWithBonus { get; set; }

        public ResourceProductionEffectData(float newValue, Resource.Resource resource) : base(newValue)
        {
            this.Resource = resource;
        }
    }
}
