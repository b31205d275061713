/*
 * Links camera zoom to the ambiance sound. Start derives half-height bounds from the initial view
 * and the pan-and-zoom limits. On every camera resize, and once at start, it normalizes the
 * current half-height and sets this object's Z and a global sound parameter to the matching value
 * in ambianceSoundsRange.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using Kingdom.Application.Generic.Sound;
using UnityEngine;

public class SoundAmbianceController : MonoBehaviour
{
    [SerializeField]
    private ProCamera2DPanAndZoom proCamera2DPanAndZoom;
    [SerializeField]
    private ProCamera2D proCamera2D;
    [SerializeField]
    private Vector2 ambianceSoundsRange = new Vector2(-1, -10);

    private float initialCamSize;

    private float minScreenSize;

    private float maxScreenSize;

    private void Start()
    {
        initialCamSize = proCamera2D.ScreenSizeInWorldCoordinates.y * 0.5f;
        minScreenSize = initialCamSize / proCamera2DPanAndZoom.MaxZoomInAmount;
        maxScreenSize = proCamera2DPanAndZoom.MaxZoomOutAmount * initialCamSize;

        proCamera2D.OnCameraResize += OnUpdateScreenSizeFinished;
        OnUpdateScreenSizeFinished(proCamera2D.ScreenSizeInWorldCoordinates);
    }

    private void OnUpdateScreenSizeFinished(Vector2 screenSize)
    {
        // t is 0 at full zoom-in and 1 at full zoom-out, without clamping. For example, bounds 2
        // to 20 with a current half-height of 11 give t = 0.5, and the default range (-1, -10)
        // then gives -5.5.
        var t = (screenSize.y * 0.5f - minScreenSize) / (maxScreenSize - minScreenSize);
        var zoomValue = (ambianceSoundsRange.y - ambianceSoundsRange.x) * t + ambianceSoundsRange.x;
        transform.position = new Vector3(transform.position.x, transform.position.y, zoomValue);
        SoundManager.SetGlobalParameter("Amb_Town_Zoom", zoomValue);
    }
}
