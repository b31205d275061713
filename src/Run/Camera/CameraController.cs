/*
 * Moves the camera by shifting the ProCamera2D pan target each frame by the stored input
 * direction, and offers jumps, timed zooms and a pan/zoom lock on top of that. Subclasses supply
 * AddMoveAllowingEvent, which Awake runs once. AllowMovingWithInput adds or removes
 * RefreshInputDirection on the input manager's move event. That handler stores the direction
 * LateUpdate applies, or zero while any popup is open.
 */
using Kingdom.Application;
using Kingdom.Application.Input;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using TPLib;

namespace Kingdom.Run.Camera
{
    public abstract class CameraController : MonoBehaviour
    {
        [SerializeField]
        private ProCamera2D proCamera;
        [SerializeField]
        private ProCamera2DPanAndZoom proCameraPanAndZoom;

        [SerializeField, Range(0.1f, 100f)]
        private float moveSpeed = 20f;

        protected Vector2 InputDirection { get; set; }

        protected abstract void AddMoveAllowingEvent();
        public ProCamera2D ProCamera => proCamera;

        public virtual void GoToPosition(Vector2 targetPos)
        {
            // Only x and y are replaced; the target keeps its depth, and the camera follows the
            // target with its own smoothing instead of jumping.
            proCameraPanAndZoom.PanTarget.position = new Vector3(targetPos.x, targetPos.y, proCameraPanAndZoom.PanTarget.position.z);
        }
        public virtual void GoToPosition(Vector2 targetPos ,bool teleport)
        {
            GoToPosition(targetPos);
            if (teleport)
            {
                // With teleport the camera itself is also placed at once, so it does not ease over
                // from its old position.
                proCamera.MoveCameraInstantlyToPosition(targetPos);
            }
        }
        public virtual void ForceZoom(float zoom, float time)
        {
            // Zoom takes an offset from the current size, so the current half-height is
            // subtracted: half-height 5 and zoom 8 means a change of +3 eased over time.
            proCamera.Zoom(zoom - proCamera.ScreenSizeInWorldCoordinates.y * 0.5f, time, EaseType.EaseInOut);
        }

        public virtual float GetZoom()
        {
            // Half the visible world height is the value this class treats as the zoom level,
            // matching what ForceZoom expects.
            return proCamera.ScreenSizeInWorldCoordinates.y * 0.5f;
        }
        public virtual void BlockCamera(bool block)
        {
            proCameraPanAndZoom.AllowPan = !block;
            proCameraPanAndZoom.AllowZoom = !block;
        }

        protected virtual void LateUpdate()
        {
            if (this.InputDirection.magnitude > 0)
            {
                // Scaled by deltaTime so moveSpeed is in world units per second whatever the frame
                // rate.
                proCameraPanAndZoom.PanTarget.Translate(this.InputDirection * moveSpeed * Time.deltaTime);
            }
        }

        protected virtual void RefreshInputDirection(Vector2 inputDirection)
        {
            // The popup check runs only when a move event arrives; a direction stored before a
            // popup opens stays in effect until the next event.
            this.InputDirection = CanMoveWithInput() ? inputDirection : Vector2.zero;
        }

        #region Lifecycle

        protected virtual void Awake()
        {
            AddMoveAllowingEvent();
        }


        #endregion

        #region Controls

        protected virtual void AllowMovingWithInput(bool allow)
        {
            if (allow)
            {
                InputActionManager.Instance.OnMovePerformed += this.RefreshInputDirection;
            }
            else
            {
                InputActionManager.Instance.OnMovePerformed -= this.RefreshInputDirection;
            }
        }

        protected virtual bool CanMoveWithInput()
        {
           
            return Application.Generic.Popup.Popup.OpenedPopup.Count == 0;
        }
        #endregion
    }
   
}
