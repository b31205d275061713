/*
 * Picks which of three popup title variants to show for a building and keeps a service bar in step
 * with it. A building with a service effect shows the illicit title if it is an IllegalBuilding
 * and the service title otherwise. Its first targeted service is then bound to the matching
 * illicit or legal bar and affect display. Any other building shows the default title. While such
 * a building is current, its slot-lock event refreshes the bar, and that handler is removed from
 * the previous building once a different building takes its place.
 */
using Kingdom.Run.Service;
using Kingdom.Run.Service.Display;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class BuildingPopupTitleParent : SerializedMonoBehaviour
    {
        [SerializeField] private BuildingPopupTitle defaultPopupTitle;
        [SerializeField] private BuildingPopupTitle illicitPopupTitle;
        [SerializeField] private BuildingPopupTitle servicePopupTitle;

        /// <summary>
        /// FormerlySerializedAs keeps values saved in scenes and prefabs under the old field names,
        /// so the illicit displays keep their inspector references.
        /// </summary>
        [FormerlySerializedAs("serviceBuildingAffectDisplay")]
        [SerializeField] private ServiceBuildingAffectDisplay illicitBuildingAffectDisplay = null;
        [FormerlySerializedAs("serviceBarDisplay")]
        [SerializeField] private BuildingServiceBarDisplay illicitBarDisplay = null;
        [SerializeField] private ServiceBuildingAffectDisplay legalBuildingAffectDisplay = null;
        [SerializeField] private BuildingServiceBarDisplay legalBarDisplay = null;
        /// <summary>
        /// Building from the previous Refresh, kept so its slot-lock handler can be removed later
        /// and so RefreshServiceBar knows which bar to update.
        /// </summary>
        private Building currentBuilding = null;

        public void Refresh(Building building)
        {
            if (building?.BuildingEffects?.ProductionsEffects?.ServiceModification?.ServiceEffect != null)
            {
                // Only the first targeted service drives the bar, even if the effect lists
                // several.
                Service.Service service = building.BuildingEffects?.ProductionsEffects?.ServiceModification?.ServiceEffect?.GetTargetedServices()[0];
                
                if (building is IllegalBuilding)
                {
                    // Every branch of this method leaves exactly one of the three title variants
                    // active.
                    this.illicitPopupTitle.gameObject.SetActive(true);
                    this.illicitPopupTitle.Refresh(building);
                    this.defaultPopupTitle.gameObject.SetActive(false);
                    this.servicePopupTitle.gameObject.SetActive(false);
                }
                else
                {
                    this.servicePopupTitle.gameObject.SetActive(true);
                    this.servicePopupTitle.Refresh(building);
                    this.defaultPopupTitle.gameObject.SetActive(false);
                    this.illicitPopupTitle.gameObject.SetActive(false);
                }

                if (service != null)
                {
                    if (building is IllegalBuilding)
                    {
                        // The bar receives its building and service before the affect display is
                        // pointed at it, and the bar is refreshed last so it draws with both set.
                        this.illicitBarDisplay?.ChangeBuilding(building);
                        this.illicitBarDisplay?.ChangeService(service);
                        this.illicitBuildingAffectDisplay?.ChangeServiceBar(this.illicitBarDisplay);
                        this.illicitBuildingAffectDisplay?.ChangeBuilding(building);
                        this.illicitBarDisplay?.Refresh();
                    }
                    else
                    {
                        this.legalBarDisplay?.ChangeBuilding(building);
                        this.legalBarDisplay?.ChangeService(service);
                        this.legalBuildingAffectDisplay?.ChangeServiceBar(this.legalBarDisplay);
                        this.legalBuildingAffectDisplay?.ChangeBuilding(building);
                        this.legalBarDisplay?.Refresh();
                    }

                    // Subscribes before the previous building is unsubscribed below; any earlier
                    // handler on this building is removed first so it is never added twice.
                    building.OnSlotLockedChanged -= RefreshServiceBar;
                    building.OnSlotLockedChanged += RefreshServiceBar;
                }
            }
            else
            {
                this.defaultPopupTitle.gameObject.SetActive(true);
                this.defaultPopupTitle.Refresh(building);
                this.servicePopupTitle.gameObject.SetActive(false);
                this.illicitPopupTitle.gameObject.SetActive(false);
            }

            // When the same building is refreshed again it is skipped here, so the handler just
            // re-added above stays. A previous building without a service effect had no handler
            // added, so it is not touched.
            if (this.currentBuilding != null && this.currentBuilding != building)
            {
                if (this.currentBuilding?.BuildingEffects?.ProductionsEffects?.ServiceModification?.ServiceEffect != null)
                {
                    this.currentBuilding.OnSlotLockedChanged -= RefreshServiceBar;
                }
            }

            this.currentBuilding = building;
        }

        private void RefreshServiceBar()
        {
            // Uses currentBuilding, which Refresh assigns last, to choose between the illicit and
            // legal bar.
            if (this.currentBuilding is IllegalBuilding)
            {
                this.illicitBarDisplay?.Refresh();
            }
            else
            {
                this.legalBarDisplay?.Refresh();
            }
        }
    }
}
