/*
 * Noble building world that hands the linked building to its single noble gauge instead of the
 * base worker gauges, and makes the gauge-count check do nothing.
 */
using UnityEngine;

namespace Kingdom.Run.Building.BuildingWorld
{
    public class NobleBuildingWorld : BuildingWorld
    {
        [SerializeField] NobleBuildingWorldWorkerGauge nobleGauge;

        protected override void InitWorkerGauges()
        {
            nobleGauge.ChangeBuilding(LinkedBuilding as NobleBuilding);
        }

        protected override void CheckEnoughGauges()
        {

        }
    }
}
