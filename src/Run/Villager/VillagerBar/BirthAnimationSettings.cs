/*
 * Tuning values for BirthAnimation's bubble: its rise height, random horizontal spread, and the
 * durations and eases of the move-in, bounce and move-out steps. Positions are local to the
 * bubble's parent. Each value is exposed read-only over a field set in the inspector.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Villager.VillagerBar
{
    [CreateAssetMenu(fileName = "Birth Animation Settings", menuName = "Kingdom/Villager/Villagers Bar/New Birth Animation Settings", order = 0)]
    public class BirthAnimationSettings : SerializedScriptableObject
    {
        public float BubblePositionY => bubblePositionY;

        public float BubbleRandomPositionX => bubbleRandomPositionX;

        public float BubbleMoveInDuration => bubbleMoveInDuration;

        public Ease BubbleMoveInEase => bubbleMoveInEase;

        public float BubbleMoveOutDuration => bubbleMoveOutDuration;

        public Ease BubbleMoveOutEase => bubbleMoveOutEase;

        public float BubbleBounceDuration => bubbleBounceDuration;

        public float BubbleBounceScale => bubbleBounceScale;

        public int BubbleBounceCount => bubbleBounceCount;

        public Ease BubbleBounceEase => bubbleBounceEase;

        /// <summary>
        /// Local Y the bubble rises to from 0 and later returns from.
        /// </summary>
        [SerializeField]
        private float bubblePositionY = 400;

        /// <summary>
        /// Half-width of the horizontal spread; the default of 400 gives a band 800 units wide.
        /// </summary>
        [SerializeField]
        private float bubbleRandomPositionX = 400;

        [SerializeField]
        private float bubbleMoveInDuration = 0.75f;

        [SerializeField]
        private Ease bubbleMoveInEase = Ease.OutQuad;

        [SerializeField]
        private float bubbleMoveOutDuration = 0.5f;

        [SerializeField]
        private Ease bubbleMoveOutEase = Ease.InBack;

        /// <summary>
        /// Length of one bounce loop, so the total bounce time is this value times the bounce
        /// count.
        /// </summary>
        [SerializeField]
        private float bubbleBounceDuration = 0.25f;

        /// <summary>
        /// Scale reached at the peak of each bounce before the yoyo brings it back.
        /// </summary>
        [SerializeField]
        private float bubbleBounceScale = 1.25f;

        [SerializeField]
        private Ease bubbleBounceEase = Ease.Linear;

        /// <summary>
        /// Number of yoyo loops; the default 4 at 0.25 seconds each gives one second of bouncing
        /// and ends at the original scale.
        /// </summary>
        [SerializeField]
        private int bubbleBounceCount = 4;
    }
}
