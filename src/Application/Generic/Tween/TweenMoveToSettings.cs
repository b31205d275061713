using System;
using UnityEngine;

namespace Kingdom.Application.Generic.Tween
{
    /// <summary>
    /// Defines the settings for a movement that ends at a targeted UI
    /// </summary>
    [Serializable]
    public class TweenMoveToSettings
    {
        [SerializeField]
        private RectTransform destinationRectTransform;
        
        /// <summary>
        /// Length of the move in seconds; zero or negative values are passed on unchanged.
        /// </summary>
        [SerializeField]
        private float tweenDuration;
        /// <summary>
        /// Defaults to InOutBack, which overshoots slightly at both ends of the move.
        /// </summary>
        [SerializeField]
        private DG.Tweening.Ease
        tweenEasing = DG.Tweening.Ease.InOutBack;

        
        public RectTransform DestinationRectTransform => destinationRectTransform;

        public float TweenDuration => tweenDuration;

        public DG.Tweening.Ease TweenEasing => tweenEasing;
    }
}
