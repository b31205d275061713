/*
 * Production effect data that carries a resource group and an array of resource and needed-value
 * pairs next to the base value. Both are assigned in the constructor and can still be set
 * afterwards, and each pair holds one resource with an integer amount.
 */
using Kingdom.Run.Resource;

namespace Kingdom.Run.Building.BuildingProduction.EffectData
{
    public class MultipleResourceProductionEffectData : ProductionEffectData
    {
        public struct ResourceAndValue
        {
            public Resource.Resource Resource { get; set; }
            public int NeededValue { get; set; }
        }

        public MultipleResourceProductionEffectData(float newValue,
            ResourceGroup resourceGroup,
            ResourceAndValue[] resourceAndValues)
            : base(newValue)
        {
            ResourceAndValues = resourceAndValues;
            ResourceGroup = resourceGroup;
        }

        public ResourceAndValue[] ResourceAndValues { get; set; }

        public ResourceGroup ResourceGroup { get; set; }
    }
}
