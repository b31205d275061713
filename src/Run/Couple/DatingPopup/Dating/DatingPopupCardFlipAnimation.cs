/*
 * Plays a one-shot card flip on an overlay object that stays inactive except while the flip runs.
 * LaunchAnimation turns the object on and plays the CardFlip state. CardReveal swaps the card's
 * hidden and revealed canvases, and AnimationFinished turns the overlay off again.
 */
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup.Dating
{
    public class DatingPopupCardFlipAnimation: MonoBehaviour
    {
        #region constants

        public static class Constants
        {
            public const string CardFlip = "CardFlip";
        }
        #endregion

        #region private attributes

        [SerializeField] DatingPopupTopicCardBox card;

        [SerializeField] private Animator recruitmentAnimator;
        #endregion

        #region public methods
        public void Start()
        {
            // Starts hidden so the overlay appears only when a flip is launched.
            gameObject.SetActive(false);
        }
        
        public void LaunchAnimation()
        {
            gameObject.SetActive(true);
            // Plays the Animator state by its name, so the state in the controller must be named
            // CardFlip.
            recruitmentAnimator.Play(Constants.CardFlip);
        }

        public void CardReveal()
        {
            // Only swaps canvases; the revealed flag itself was already set on the card box.
            card.RefreshCanvas();
        }

        public void AnimationFinished()
        {
            gameObject.SetActive(false);
        }
        #endregion
    }
}
