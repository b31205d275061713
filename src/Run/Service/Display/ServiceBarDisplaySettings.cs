/*
 * Holds the positions, scales, timings, eases and shake parameters that ServiceBarDisplay reads
 * when it plays its step-decrease alert. It is created as an editor asset, and each value is
 * exposed through a read-only property.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Service.Display
{
    [CreateAssetMenu(fileName = "ServiceBar Display Settings", menuName = "Kingdom/Service/New ServiceBar Display Settings", order = 0)]
    public class ServiceBarDisplaySettings : SerializedScriptableObject
    {
#region Inspector

        /// <summary>
        /// Each alert starts at local y 41 and tweens up to y 50.
        /// </summary>
        [SerializeField, BoxGroup("Alert")] private float alertBaseY = 41f;
        [SerializeField, BoxGroup("Alert")] private float alertMoveY = 50f;

        [SerializeField, BoxGroup("Alert")] private float alertMoveDuration = .75f;
        [SerializeField, BoxGroup("Alert")] private Ease alertMoveEase = Ease.OutBack;

        /// <summary>
        /// The alert begins at 0.75 scale, then grows to the final scale and returns.
        /// </summary>
        [SerializeField, BoxGroup("Alert")] private float alertBaseScale = .75f;
        [SerializeField, BoxGroup("Alert")] private float alertFinalScale = 1f;

        [SerializeField, BoxGroup("Alert")] private float alertScaleDuration = .25f;
        [SerializeField, BoxGroup("Alert")] private Ease alertScaleEase = Ease.Linear;

        /// <summary>
        /// These four go to DOShakePosition on the parent as duration, per-axis strength, vibrato
        /// and randomness; the shake's completion ends the alert.
        /// </summary>
        [SerializeField, BoxGroup("Alert")] private float boxScaleDuration = 1.5f;
        [SerializeField, BoxGroup("Alert")] private float boxScalePower = 30f;
        [SerializeField, BoxGroup("Alert")] private int boxScaleVibrato = 20;
        [SerializeField, BoxGroup("Alert")] private float boxScaleRandomness = 90f;

        public float AlertBaseY => alertBaseY;
        public float AlertMoveY => alertMoveY;

        public float AlertMoveDuration => alertMoveDuration;
        public Ease AlertMoveEase => alertMoveEase;

        public float AlertBaseScale => alertBaseScale;
        public float AlertFinalScale => alertFinalScale;

        public float AlertScaleDuration => alertScaleDuration;
        public Ease AlertScaleEase => alertScaleEase;

        public float BoxScaleDuration => boxScaleDuration;
        public float BoxScalePower => boxScalePower;
        public int BoxScaleVibrato => boxScaleVibrato;
        public float BoxScaleRandomness => boxScaleRandomness;

#endregion
    }
}
