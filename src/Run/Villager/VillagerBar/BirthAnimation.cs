/*
 * Plays a rising, bouncing bubble for each birth, using a fixed pool of bubble transforms that
 * Start hides. LaunchAnimation takes the first inactive bubble, places it at a random X, and runs
 * a DOTween sequence that moves it up, bounces its scale, moves it back down and then hides it for
 * reuse. When every bubble is active the call does nothing. Start allocates the sequence array, so
 * it must run before LaunchAnimation.
 */
using DG.Tweening;
using UnityEngine;

namespace Kingdom.Run.Villager.VillagerBar
{
    public class BirthAnimation : MonoBehaviour
    {
        [SerializeField]
        private BirthAnimationSettings birthAnimationSettings;

        [SerializeField]
        private Transform[] bubble;

        /// <summary>
        /// One sequence slot per bubble, indexed the same as bubble.
        /// </summary>
        private Sequence[] sequences;

        public void Start()
        {
            sequences = new Sequence[bubble.Length];
            for (int i = 0; i < bubble.Length; i++)
                bubble[i].gameObject.SetActive(false);
        }
        public void LaunchAnimation()
        {
            for (int i = 0; i < bubble.Length; i++)
            {
                if (bubble[i].gameObject.activeSelf == false)
                {
                    bubble[i].gameObject.SetActive(true);

                    // X is picked in the range minus R to plus R around zero, where R is
                    // BubbleRandomPositionX; with R at 400 that is -400 to 400. Y starts at 0.
                    bubble[i].localPosition = new Vector3(-birthAnimationSettings.BubbleRandomPositionX + Random.Range(0, birthAnimationSettings.BubbleRandomPositionX * 2), 0);

                    sequences[i] = DOTween.Sequence();
                    sequences[i].Append(bubble[i].DOLocalMoveY(birthAnimationSettings.BubblePositionY, birthAnimationSettings.BubbleMoveInDuration).SetEase(birthAnimationSettings.BubbleMoveInEase));
                    // Yoyo loops alternate between growing and shrinking, so an even
                    // BubbleBounceCount ends back at the starting scale.
                    sequences[i].Append(bubble[i].DOScale(birthAnimationSettings.BubbleBounceScale, birthAnimationSettings.BubbleBounceDuration).SetEase(birthAnimationSettings.BubbleBounceEase).SetLoops(birthAnimationSettings.BubbleBounceCount, LoopType.Yoyo));
                    // The break right after this keeps i from changing, so the captured loop
                    // variable still names this bubble when the callback runs.
                    sequences[i].Append(bubble[i].DOLocalMoveY(0, birthAnimationSettings.BubbleMoveOutDuration).SetEase(birthAnimationSettings.BubbleMoveOutEase).OnComplete(() => AnimationFinished(i)));
                    break;
                }
            }
        }
        private void AnimationFinished(int index) => bubble[index].gameObject.SetActive(false);
    }
}
