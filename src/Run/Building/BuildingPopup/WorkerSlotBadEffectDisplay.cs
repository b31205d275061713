/*
 * Declares an empty MonoBehaviour component with no fields or behaviour.
 */
namespace Kingdom.Run.Building.BuildingPopup {
    using TPLib.UI.Tooltips;
    using UnityEngine;
    using UnityEngine.UI;

    public class WorkerSlotBadEffectDisplay : MonoBehaviour {
    }
}
