/*
 * Plays the crowning effect. Display activates the object, drops the crown into place and then
 * starts the crown blink animation. Hide simply deactivates the object.
 */
namespace Kingdom.Run.Building.Castle.CastlePopup
{
    using DG.Tweening;
    using UnityEngine;

    public class CastlePopupCrowningAnimation : MonoBehaviour
    {
        [SerializeField]
        private Transform transCrown;
        
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private float crownMoveDuration = 2f;

        [SerializeField]
        private Ease crownMoveEase = Ease.OutQuad;

        public void Display()
        {
            this.gameObject.SetActive(true);

            // From() makes the tween start at local Y 500 and end at the crown's placed Y. The
            // crown therefore drops in over crownMoveDuration seconds, and the blink starts when
            // the move completes.
            this.transCrown.DOLocalMoveY(500, this.crownMoveDuration)
                .From()
                .SetEase(this.crownMoveEase)
                .OnComplete(this.LaunchCrownBlink);
        }

        public void LaunchCrownBlink()
        {
            this.animator.Play(Constants.AnimationCrownBlink);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public static class Constants
        {
            public const string AnimationCrownBlink = "Animation CrownBlink";
        }
    }
}
