/*
 * ScriptableObject asset holding the tuning values read by the building world animations. It
 * covers the camera zoom in and out, the pause before a sequence, the building's appearance and
 * scale animation, and the timings, materials and hover motion used for illegal buildings. Each
 * field is exposed only through a read-only property, so values are edited on the asset in the
 * inspector and are not changed through this type at runtime.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingWorld
{
    [CreateAssetMenu(fileName = "Building Animation Settings", menuName = "Kingdom/Building/Building Animation Settings", order = 0)]
    public class BuildingAnimationSettings : SerializedScriptableObject
    {
        [SerializeField] private float zoomInDuration = 0.5f;
        [SerializeField] private float zoomOutDuration = 1f;
        /// <summary>
        /// IllegalBuildingWorld passes ZoomPower to the town camera when a sequence starts, and
        /// restores ZoomBase when the sequence ends.
        /// </summary>
        [SerializeField] private float zoomPower = 7f;
        [SerializeField] private float zoomBase = 10.5f;
        [SerializeField] private float startingPause = 0.5f;
        [SerializeField] private float timeBuildingApparition = .75f;
        [SerializeField] private float timeAnimationDisparition = .25f;

        [SerializeField] private Vector3 scalePower = new Vector3(1f, 1f, 1f);
        [SerializeField] private float scaleDuration = 0.75f;
        [SerializeField] private int scaleVibrato = 1;
        [SerializeField] private float scaleElasticity = 1f;

        [SerializeField] float timeIllegalBuildingApparition = 0.5f;
        [SerializeField] float timeIllegalMaterialSwitchBack = 0.1f;
        [SerializeField] float timeIllegalAnimationDisparition = 1f;
        /// <summary>
        /// IllegalBuildingWorld reads index 0, applied while the building appears, and index 1,
        /// applied after TimeIllegalMaterialSwitchBack, so the array needs at least two entries.
        /// </summary>
        [SerializeField] private Material[] materialIllegalAnimation;

        /// <summary>
        /// Wait between showing the upgrade animators and starting the hover; the disparition value
        /// is the wait between starting the hover and hiding the animators.
        /// </summary>
        [SerializeField] float timeIllegalUpgradeApparition = 0.5f;
        [SerializeField] float timeIllegalUpgradeDisparition = 1f;
        /// <summary>
        /// Distance the building rises in its looping yoyo hover during an illegal upgrade; each
        /// half cycle lasts TimeIllegalHoverLoopDuration.
        /// </summary>
        [SerializeField] float moveYIllegalHover = 5f;
        [SerializeField] float timeIllegalHoverLoopDuration = 0.25f;
        /// <summary>
        /// Extra hover time kept after the upgrade animators are hidden, before the hover tween is
        /// killed.
        /// </summary>
        [SerializeField] float timeIllegalHoverExtendDuration = 0.25f;

        public float ZoomInDuration { get => zoomInDuration; }
        public float ZoomOutDuration { get => zoomOutDuration; }
        public float ZoomPower { get => zoomPower; }
        public float ZoomBase { get => zoomBase; }
        public float StartingPause { get => startingPause; }
        public float TimeBuildingApparition { get => timeBuildingApparition; }
        public float TimeAnimationDisparition { get => timeAnimationDisparition; }
        public Vector3 ScalePower { get => scalePower; }
        public float ScaleDuration { get => scaleDuration; }
        public int ScaleVibrato { get => scaleVibrato; }
        public float ScaleElasticity { get => scaleElasticity; }
        public float TimeIllegalBuildingApparition { get => timeIllegalBuildingApparition; }
        public float TimeIllegalMaterialSwitchBack { get => timeIllegalMaterialSwitchBack; }
        public float TimeIllegalAnimationDisparition { get => timeIllegalAnimationDisparition; }
        public Material[] MaterialIllegalAnimation => materialIllegalAnimation;

        public float TimeIllegalUpgradeApparition => timeIllegalUpgradeApparition;

        public float TimeIllegalUpgradeDisparition => timeIllegalUpgradeDisparition;
        public float MoveYIllegalHover => moveYIllegalHover;
        public float TimeIllegalHoverLoopDuration => timeIllegalHoverLoopDuration;
        public float TimeIllegalHoverExtendDuration => timeIllegalHoverExtendDuration;
    }
}
