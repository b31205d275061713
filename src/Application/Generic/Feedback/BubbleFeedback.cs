/*
 * A pooled UI bubble: Display optionally moves it under a follow target with an offset, clamps it
 * inside ClampRectTransform, resets its scale, shows it and plays the show sequence. When that
 * sequence completes, Disable deactivates the object, and because Displayed reads activeSelf the
 * pool can then hand the bubble out again. Awake starts it hidden and hooks the sequence once, and
 * OnDestroy removes it from its pool and unhooks.
 */
using DG.Tweening;
using Framework.Display;
using Kingdom.Application.Generic.Pool;
using Kingdom.Application.Generic.Sequence;
using Sirenix.OdinInspector;
using TPLib;
using static TPLib.UI.FollowElement;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.Feedback
{
    public abstract class BubbleFeedback : SerializedMonoBehaviour, IPoolable
    {
        /// <summary>
        /// The rect that gets reparented and moved; it can differ from this component's own
        /// transform.
        /// </summary>
        [SerializeField]
        [UnityEngine.Tooltip("This RectTransform will be used to move the bubble.")]
        private RectTransform bubbleRectTransform;

        /// <summary>
        /// Its rect min and max shrink the clamp bounds so the whole bubble stays inside the clamp
        /// area.
        /// </summary>
        [SerializeField]
        [UnityEngine.Tooltip("This RectTransform will be used to clamp the bubble position depending on the actual size of the bubble.")]
        private RectTransform sizeReferenceRectTransform;
        
        [SerializeField]
        private GenericSequence showSequence;
        
        
        /// <summary>
        /// Set by the pool before Display; when null, no clamping happens.
        /// </summary>
        public RectTransform ClampRectTransform { get; set; }

        
        // ----------------------- IPoolable Interface ----------------------- //
        public bool Displayed => gameObject.activeSelf;
        public MonoBehaviour MonoBehaviour => this;
        public Pool.Pool Pool { get; set; }
        // ------------------------------------------------------------------- //
        
        
        public virtual void Display(FollowDatas newFollowDatas = null)
        {
            if (newFollowDatas != null)
            {
                // Reparenting and then zeroing the anchored position makes the offset relative to
                // the target's anchor, e.g. Offset (10, 20, 5) gives anchoredPosition (10, 20); z
                // is dropped.
                bubbleRectTransform.SetParent(newFollowDatas?.FollowTarget);
                bubbleRectTransform.anchoredPosition = Vector3.zero;
                bubbleRectTransform.anchoredPosition += new Vector2(newFollowDatas.Offset.x, newFollowDatas.Offset.y);
            }


            // With null follow data the bubble keeps its previous parent and position and is not
            // clamped.
            if (ClampRectTransform != null && newFollowDatas != null &&
                newFollowDatas.ClampToParent)
            {
                ClampPosition();
            }

            bubbleRectTransform.localScale = Vector3.one;
            
            gameObject.SetActive(true);
            showSequence.PlaySequence();
        }

        public void RemovePoolable() => Pool?.RemovePoolable(this);

        protected virtual void ClampPosition()
        {
            // Works in the clamp rect's local space. Example: clamp rect (-500,-300)..(500,300)
            // and size rect (-50,-20)..(50,20) give x in [-450,450] and y in [-280,280], so x 480
            // becomes 450.
            Vector3 point = ClampRectTransform.InverseTransformPoint(bubbleRectTransform.position);
            Vector3 minValuesToRemove = ClampRectTransform.rect.min - sizeReferenceRectTransform.rect.min;
            Vector3 maxValuesToRemove = ClampRectTransform.rect.max - sizeReferenceRectTransform.rect.max;

            point.x = Mathf.Clamp(point.x, minValuesToRemove.x, maxValuesToRemove.x);
            point.y = Mathf.Clamp(point.y, minValuesToRemove.y, maxValuesToRemove.y);

            bubbleRectTransform.position = ClampRectTransform.TransformPoint(point);
        }

        protected virtual void OnDestroy()
        {
            RemovePoolable();
            if (showSequence != null)
                showSequence.OnComplete -= Disable;
        }
        
        /// <summary>
        /// Starting inactive makes a new bubble count as free in its pool.
        /// </summary>
        protected virtual void Awake()
        {
            gameObject.SetActive(false);
            if (showSequence != null)
            {
                showSequence.Init();
                showSequence.OnComplete += Disable;
            }
        }
        
        private void Disable() => gameObject.SetActive(false);
    }
}
