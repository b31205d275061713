/*
 * Reports where a scene object sits on screen and how far the camera is zoomed, for code that
 * decides when the object counts as seen. Start computes the zoom bounds and first readings once.
 * While the object's renderer is visible and its achievement is not completed, camera resize and
 * pan-finished events refresh those readings and raise the static
 * OnObjectVisibilityParametersChanged. Listeners may then call StartCoroutineForValidateObjective,
 * whose countdown raises OnObjectVisibilityValidated. Subscriptions are removed on becoming
 * invisible, on disable and on destroy.
 */
using System;
using System.Collections;
using Com.LuisPedroFonseca.ProCamera2D;
using Kingdom.Run.Achievements;
using UnityEngine;

namespace Kingdom.Run.Camera
{
    public class ObjectOnCameraDetector : MonoBehaviour
    {
        [SerializeField] private ProCamera2DPanAndZoom proCamera2DPanAndZoom;
        [SerializeField] private ProCamera2D proCamera2D;
        [SerializeField] private Achievement achievement;

        [SerializeField] private string id = string.Empty;
        private Coroutine coroutine;
        private float initialCamSize = 0.0f;
        private float minScreenSize = 0.0f;
        private float maxScreenSize = 0.0f;
        private float zoomValue = 0.0f;
        private Vector3 worldToScreenPoint;

        public float ZoomValue => zoomValue;

        public Vector3 WorldToScreenPoint => worldToScreenPoint;
        public static event Action<ObjectOnCameraDetector> OnObjectVisibilityParametersChanged = selectedVisitor => { };
        public static event Action<ObjectOnCameraDetector> OnObjectVisibilityValidated = selectedVisitor => { };

        public string ID => id;

        public Coroutine Coroutine => coroutine;

        public void StartCoroutineForValidateObjective(int seconds)
        {
            StopCoroutineIfRunning();
            // The previous countdown is stopped first, so only one runs and a new call restarts
            // the wait from zero.
            coroutine = StartCoroutine(WaitForSomeSeconds(seconds));
        }

        /// <summary>
        /// Stopping leaves the old handle in coroutine, so the Coroutine property can return a
        /// countdown that is no longer running.
        /// </summary>
        public void StopCoroutineIfRunning()
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }

        private void Start()
        {
            // Bounds come from the camera size at start: half-height 10, MaxZoomInAmount 2 and
            // MaxZoomOutAmount 3 give a minimum of 5 and a maximum of 30.
            initialCamSize = proCamera2D.ScreenSizeInWorldCoordinates.y * 0.5f;
            minScreenSize = initialCamSize / proCamera2DPanAndZoom.MaxZoomInAmount;
            maxScreenSize = proCamera2DPanAndZoom.MaxZoomOutAmount * initialCamSize;

            worldToScreenPoint = UnityEngine.Camera.main.WorldToScreenPoint(transform.position);
            // Shifted so (0,0) is the screen centre and the offset says how far the object is from
            // it.
            worldToScreenPoint -= new Vector3(Screen.width / 2f, Screen.height / 2f);
            // Normalises the current half-height between the bounds: with 5 and 30 and a
            // half-height of 10, (10 - 5) / 25 = 0.2, where 0 is fully zoomed in and 1 fully out.
            zoomValue = (proCamera2D.ScreenSizeInWorldCoordinates.y * 0.5f - minScreenSize) / (maxScreenSize - minScreenSize);
        }

        private void OnBecameVisible()
        {
            // Once the achievement is completed no handlers are added, so the object stops
            // reporting.
            if (achievement.IsCompleted)
            {
                return;
            }

            // Handlers are added only while the object is visible, so off-screen objects do no
            // work on each camera change.
            proCamera2D.OnCameraResize += OnCameraResize;
            proCamera2DPanAndZoom.OnPanFinished += OnPanFinished;
        }

        private void OnPanFinished()
        {
            worldToScreenPoint = UnityEngine.Camera.main.WorldToScreenPoint(transform.position);
            worldToScreenPoint -= new Vector3(Screen.width / 2f, Screen.height / 2f);
            CheckState();
        }

        private void CheckState()
        {
            OnObjectVisibilityParametersChanged?.Invoke(this);
        }

        private IEnumerator WaitForSomeSeconds(int seconds)
        {
            // WaitForSeconds counts scaled time, so a time scale below 1 lengthens the wait.
            yield return new WaitForSeconds(seconds);

            OnObjectVisibilityValidated?.Invoke(this);
        }

        private void OnCameraResize(Vector2 screenSize)
        {
            zoomValue = (proCamera2D.ScreenSizeInWorldCoordinates.y * 0.5f - minScreenSize) / (maxScreenSize - minScreenSize);
            CheckState();
        }

        private void OnBecameInvisible()
        {
            if (achievement.IsCompleted)
            {
                return;
            }

            // Null checks cover camera components that are already destroyed when this object is
            // torn down.
            if (proCamera2D != null)
            {
                proCamera2D.OnCameraResize -= OnCameraResize;
            }

            if (proCamera2DPanAndZoom != null)
            {
                proCamera2DPanAndZoom.OnPanFinished -= OnPanFinished;
            }
        }

        private void OnDestroy()
        {
            // Handlers subscribed before completion are removed here too, so the camera never
            // calls into a destroyed object.
            if (proCamera2D != null)
            {
                proCamera2D.OnCameraResize -= OnCameraResize;
            }

            if (proCamera2DPanAndZoom != null)
            {
                proCamera2DPanAndZoom.OnPanFinished -= OnPanFinished;
            }
        }

        private void OnDisable()
        {
            // As in OnBecameInvisible, handlers are left in place once the achievement is
            // completed; OnDestroy removes them regardless.
            if (achievement.IsCompleted)
            {
                return;
            }

            if (proCamera2D != null)
            {
                proCamera2D.OnCameraResize -= OnCameraResize;
            }

            if (proCamera2DPanAndZoom != null)
            {
                proCamera2DPanAndZoom.OnPanFinished -= OnPanFinished;
            }
        }
    }
}
