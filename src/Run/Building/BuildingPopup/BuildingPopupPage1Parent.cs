/*
 * Chooses which first-page variant of the building popup to fill and show for a building, and
 * registers that variant's canvas as page 0 with the pages handler. Service buildings get the
 * illegal page when they are illegal and the service page otherwise. Other noble buildings get the
 * noble page, and every remaining building gets the default page. Hide and Show reach all four
 * variants, whichever one is visible.
 */
using UnityEngine;

using Sirenix.OdinInspector;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class BuildingPopupPage1Parent : SerializedMonoBehaviour
    {
        [SerializeField]
        private BuildingPopupPage1 buildingPopupDefaultPage1;
        [SerializeField]
        private BuildingPopupNoblePage1 buildingPopupNoblePage1;
        [SerializeField]
        private BuildingPopupPage1 illegalBuildingPopupDefaultPage1;
        [SerializeField]
        private BuildingPopupPage1 serviceBuildingPopupDefaultPage1;

        [SerializeField]
        private Canvas defaultPage1Canvas;
        [SerializeField]
        private Canvas noblePage1Canvas;
        [SerializeField]
        private Canvas illegalPage1Canvas;
        [SerializeField]
        private Canvas servicePage1Canvas;

        [SerializeField]
        private BuildingPopupPagesHandler buildingPopupPagesHandler;

        public void Hide()
        {
            buildingPopupDefaultPage1.Hide();
            buildingPopupNoblePage1.Hide();
            illegalBuildingPopupDefaultPage1.Hide();
            serviceBuildingPopupDefaultPage1.Hide();
        }

        public void Show()
        {
            buildingPopupDefaultPage1.Show();
            buildingPopupNoblePage1.Show();
            illegalBuildingPopupDefaultPage1.Show();
            serviceBuildingPopupDefaultPage1.Show();
        }

        public void Refresh(Building building)
        {
            // Both casts give null for other building types, and isService is false when the
            // building or any link in that chain is null.
            NobleBuilding nobleBuilding = building as NobleBuilding;
            IllegalBuilding illegalBuilding = building as IllegalBuilding;
            bool isService = building?.BuildingEffects?.ProductionsEffects?.ServiceModification?.ServiceEffect != null;

            // The service check comes first, so a noble building with a service effect gets the
            // service page rather than the noble page.
            if (isService)
            {
                if (illegalBuilding != null)
                {
                    illegalBuildingPopupDefaultPage1.Refresh(building);
                    buildingPopupPagesHandler.ChangeTargetCanvas(0, illegalPage1Canvas);
                }
                else
                {
                    serviceBuildingPopupDefaultPage1.Refresh(building);
                    buildingPopupPagesHandler.ChangeTargetCanvas(0, servicePage1Canvas);
                }
            }
            else if (nobleBuilding != null)
            {
                // The noble page keeps the building and subscribes to its events, so it has to be
                // linked before it is refreshed.
                buildingPopupNoblePage1.ChangeBuilding(nobleBuilding);
                buildingPopupNoblePage1.Refresh();
                buildingPopupPagesHandler.ChangeTargetCanvas(0, noblePage1Canvas);
            }
            else
            {
                buildingPopupDefaultPage1.Refresh(building);
                buildingPopupPagesHandler.ChangeTargetCanvas(0, defaultPage1Canvas);
            }

            // These flags repeat the branch logic above, so exactly one canvas is enabled. For
            // example, a non-service illegal building gets the default page in the branch and
            // enables defaultPage1Canvas here.
            defaultPage1Canvas.enabled = nobleBuilding == null && !isService;
            noblePage1Canvas.enabled = nobleBuilding != null && !isService;
            illegalPage1Canvas.enabled = illegalBuilding!= null && isService;
            servicePage1Canvas.enabled = illegalBuilding == null && isService;
        }
    }
}
