/*
 * Holds the resource displays for the popup's prestige area. Its Refresh, called from
 * ObjectivePopup.Refresh, has an empty body.
 */
using Kingdom.Run.Resource.Display.ResourceDisplays;
using Kingdom.Run.TrackedData;
using Sirenix.OdinInspector;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectivePopup
{
    public class ObjectivePopupPrestigePanel : SerializedMonoBehaviour
    {
        [SerializeField] private ResourceDisplay[] resourceDisplays = default;
        public void Refresh()
        {
        }
    }
}
