/*
 * Declares a component with no members; the effects group only toggles its GameObject.
 */
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class WorkerSlotRelationEffectDisplay : MonoBehaviour
    {
    }
}
