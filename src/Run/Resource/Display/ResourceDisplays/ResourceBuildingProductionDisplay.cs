/*
 * Supplies the production value of the linked resource's building production, or 0 while no
 * resource is linked.
 */
using UnityEngine;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;

namespace Kingdom.Run.Resource.Display.ResourceDisplays
{
    public class ResourceBuildingProductionDisplay : ResourceProductionDisplay
    {
        protected override int GetProductionValue
        {
            get
            {
                return LinkedResource != null ? LinkedResource.ResourceProduction.GetBuildingProduction() : 0;
            }
        }
    }
}
