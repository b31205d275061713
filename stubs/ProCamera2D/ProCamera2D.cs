// Stand-in for the ProCamera2D plug-in (Com.LuisPedroFonseca.ProCamera2D): a 2D camera rig driving the Camera beside it; nothing is rendered.
using System;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public enum EaseType
    {
        EaseInOut,
        EaseOut,
        EaseIn,
    }

    /// <summary>The camera rig: it moves and zooms the orthographic Camera on its GameObject.</summary>
    public class ProCamera2D : MonoBehaviour
    {
        /// <summary>Raised with the new screen size once a zoom has changed it.</summary>
        public event Action<Vector2> OnCameraResize;

        private float zoomFrom;
        private float zoomTo;
        private float zoomDuration;
        private float zoomElapsed;
        private EaseType zoomEase;
        private bool zooming;

        public Camera GameCamera => GetComponent<Camera>();

        /// <summary>Width and height of the camera's view in world units.</summary>
        public Vector2 ScreenSizeInWorldCoordinates
        {
            get
            {
                Camera camera = GameCamera;
                if (camera == null)
                    return Vector2.zero;
                float height = camera.orthographicSize * 2f;
                return new Vector2(height * camera.aspect, height);
            }
        }

        public void MoveCameraInstantlyToPosition(Vector2 cameraPos)
        {
            transform.position = new Vector3(cameraPos.x, cameraPos.y, transform.position.z);
        }

        /// <summary>Grows the view's half-height by zoomAmount over duration seconds.</summary>
        public void Zoom(float zoomAmount, float duration = 1f, EaseType easeType = EaseType.EaseInOut)
        {
            Camera camera = GameCamera;
            if (camera == null)
                return;
            zoomFrom = camera.orthographicSize;
            zoomTo = Mathf.Max(0.01f, zoomFrom + zoomAmount);
            zoomDuration = duration;
            zoomElapsed = 0f;
            zoomEase = easeType;
            zooming = true;
            if (duration <= 0f)
                StepZoom(0f);
        }

        private void LateUpdate()
        {
            if (zooming)
                StepZoom(Time.deltaTime);
        }

        private void StepZoom(float deltaTime)
        {
            zoomElapsed += deltaTime;
            float t = zoomDuration <= 0f ? 1f : Mathf.Clamp01(zoomElapsed / zoomDuration);
            GameCamera.orthographicSize = zoomFrom + (zoomTo - zoomFrom) * Ease(t, zoomEase);
            if (t >= 1f)
            {
                zooming = false;
                OnCameraResize?.Invoke(ScreenSizeInWorldCoordinates);
            }
        }

        private static float Ease(float t, EaseType easeType)
        {
            switch (easeType)
            {
                case EaseType.EaseIn: return t * t * t;
                case EaseType.EaseOut: return 1f - (1f - t) * (1f - t) * (1f - t);
                case EaseType.EaseInOut: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
                default: return t;
            }
        }
    }

    /// <summary>
    /// Pans the camera through a target transform: the camera follows PanTarget each frame, and
    /// OnPanFinished is raised when the target stops moving.
    /// </summary>
    public class ProCamera2DPanAndZoom : MonoBehaviour
    {
        public bool AllowPan = true;
        public bool AllowZoom = true;
        /// <summary>How many times the start view the camera may zoom in.</summary>
        public float MaxZoomInAmount = 2f;
        /// <summary>How many times the start view the camera may zoom out.</summary>
        public float MaxZoomOutAmount = 2f;

        public event Action OnPanFinished;

        private Transform panTarget;
        private Vector3 lastTargetPosition;
        private bool panning;

        public Transform PanTarget
        {
            get
            {
                if (panTarget == null)
                {
                    panTarget = new GameObject("PanTarget").transform;
                    panTarget.position = transform.position;
                    lastTargetPosition = panTarget.position;
                }
                return panTarget;
            }
        }

        private void LateUpdate()
        {
            Vector3 target = PanTarget.position;
            if (target != lastTargetPosition)
            {
                panning = true;
                lastTargetPosition = target;
                transform.position = new Vector3(target.x, target.y, transform.position.z);
            }
            else if (panning)
            {
                panning = false;
                OnPanFinished?.Invoke();
            }
        }
    }
}
