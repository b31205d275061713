/*
 * Shows stepHoverImage while the pointer is over this UI element and hides it again when the
 * pointer leaves, through the event system's pointer enter and exit callbacks.
 */
using TPLib;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kingdom.Run.Service.Display
{
    public class BuildingAffectZoneHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        #region Fields

        /// <summary>
        /// Has to be assigned in the inspector; it is only toggled here, so its state before the
        /// first hover is whatever the scene sets.
        /// </summary>
        [SerializeField] private Image stepHoverImage;

        #endregion

        public void OnPointerEnter(PointerEventData eventData)
        {
            stepHoverImage.enabled = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            stepHoverImage.enabled = false;
        }
    }
}
