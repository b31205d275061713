/*
 * Shows the total prestige produced by a noble building in place of summed worker production, and
 * refreshes when the building's gauge completes as well as on the base class's production events.
 */
using Kingdom.Run.Building;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Resource.Display.ResourceDisplays
{
    public class ResourceSpecificBuildingTotalProductionDisplay : ResourceSpecificBuildingProductionDisplay
    {
        /// <summary>
        /// Null when the live building is not a NobleBuilding, and then the value below is 0.
        /// </summary>
        private NobleBuilding currentNobleBuilding => CurrentBuilding as NobleBuilding;

        protected override int GetProductionValue
        {
            get
            {
                if (LinkedResource == null || CurrentBuilding == null || currentNobleBuilding == null)
                {
                    return 0;
                }

                return currentNobleBuilding.TotalPrestigeProduced;
            }
        }

        protected override void RegisterEvents(Resource newResource)
        {
            base.RegisterEvents(newResource);
            // Adds gauge completion as a refresh trigger, on top of the production-type listener
            // the base registers.
            currentNobleBuilding.OnGaugeCompleted += RefreshOnProductionChanged;
        }

        protected override void UnregisterEvents()
        {
            currentNobleBuilding.OnGaugeCompleted -= RefreshOnProductionChanged;
        }
    }
}
