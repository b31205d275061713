/*
 * Blocks the speed buttons while TimeManager is locked by turning off both interaction and
 * raycasts on their canvas group, and restores both on unlock. The subscription is made in Start
 * and removed on destroy if TimeManager still exists. The group changes only on lock events.
 */
using UnityEngine;
using TPLib;

namespace Kingdom.Run.Timing.HUD
{
    public class TimeHUDSpeedButtons : MonoBehaviour
    {
        #region MEMBERS

        [SerializeField] private CanvasGroup buttonsCanvasGroup;

        #endregion

        #region METHODS

        protected void OnDestroy()
        {
            if (TPSingleton<TimeManager>.Exist() == true)
            {
                TPSingleton<TimeManager>.Instance.OnIsLockedChanged -= RefreshCanvasGroupInteractable;
            }
        }

        protected void Start()
        {
            TPSingleton<TimeManager>.Instance.OnIsLockedChanged += RefreshCanvasGroupInteractable;
        }

        private void RefreshCanvasGroupInteractable()
        {
            if (TPSingleton<TimeManager>.Instance.IsLocked == true)
            {
                SetCanvasGroupInteractable(false);
                return;
            }

            SetCanvasGroupInteractable(true);
        }

        private void SetCanvasGroupInteractable(bool isInteractable)
        {
            buttonsCanvasGroup.interactable = isInteractable;
            // Turning off blocksRaycasts together with interaction lets clicks pass through to
            // whatever lies underneath.
            buttonsCanvasGroup.blocksRaycasts = isInteractable;
        }

        #endregion
    }
}
