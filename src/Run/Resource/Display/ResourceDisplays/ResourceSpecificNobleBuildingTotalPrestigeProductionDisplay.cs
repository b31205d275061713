/*
 * Shows a noble building's total prestige produced and refreshes a shared total display each time
 * it refreshes itself. Only gauge completion and building construction trigger its refreshes,
 * because base event registration is not called.
 */
using Kingdom.Run.Building;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Resource.Display.ResourceDisplays
{
    public class ResourceSpecificNobleBuildingTotalPrestigeProductionDisplay : ResourceSpecificBuildingProductionDisplay
    {
        /// <summary>
        /// Refreshed after every refresh of this display, so the combined total follows each
        /// building's change.
        /// </summary>
        [SerializeField] private ResourceNobleBuildingsTotalPrestigeProductionDisplay totalDisplay;
        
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

        public override void RefreshOnProductionChanged()
        {
            // The own label is updated first, then the total display, even when the base call
            // returns early.
            base.RefreshOnProductionChanged();
            totalDisplay.RefreshOnProductionChanged();
        }

        protected override void RegisterEvents(Resource newResource)
        {
            // Replaces the base registration entirely, so production-type changes of the resource
            // are not listened to here.
            currentNobleBuilding.OnGaugeCompleted += RefreshOnProductionChanged;
        }

        protected override void UnregisterEvents()
        {
            currentNobleBuilding.OnGaugeCompleted -= RefreshOnProductionChanged;
        }
    }
}
