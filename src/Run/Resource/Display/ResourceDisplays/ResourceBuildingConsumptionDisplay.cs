/*
 * Supplies the production value of the linked resource's building consumption, using the illicit
 * building consumption type, or 0 when no resource is linked.
 */
using UnityEngine;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;

namespace Kingdom.Run.Resource.Display.ResourceDisplays
{
    public class ResourceBuildingConsumptionDisplay : ResourceProductionDisplay
    {
        protected override int GetProductionValue
        {
            get
            {
                return LinkedResource != null ? LinkedResource.ResourceProduction.GetBuildingConsumption(ResourceProduction.ResourceProductionType.IllicitBuildingConsumption) : 0;
            }
        }
    }
}
