/*
 * Close button that slides between two anchored positions with a DOTween move; whether it can be
 * clicked follows the slide.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Option.OptionPopup
{
    public class OptionPopupCloseButton : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private Vector2 displayedCoordinates;
        [SerializeField] private Vector2 hiddenCoordinates;
        [SerializeField] private float moveTweenDuration = 0.5f;
        [SerializeField] private RectTransform rectTransform;

        private Tweener moveTween;

        public void Show(bool useTween)
        {
            KillMoveTween();
            // Without a tween the button can be clicked at once, but it stays where it is.
            if (!useTween)
            {
                SetInteractable(true);
                return;
            }
            // The button can be clicked only once the slide ends, through OnShowComplete.
            moveTween = rectTransform.DOAnchorPos(displayedCoordinates, moveTweenDuration).SetEase(Ease.InOutQuad).OnComplete(OnShowComplete);
        }
        public void Hide(bool useTween)
        {
            KillMoveTween();
            // Disabled at once, before any slide out starts.
            SetInteractable(false);
            if (useTween)
            {
                moveTween = rectTransform.DOAnchorPos(hiddenCoordinates, moveTweenDuration).SetEase(Ease.InOutQuad).OnComplete(() => { moveTween = null; });
            }
        }

        protected void KillMoveTween()
        {
            if(moveTween != null)
            {
                // Killing the tween does not run its OnComplete, so an interrupted show cannot
                // re-enable the button later.
                moveTween.Kill();
                moveTween = null;
            }
        }

        protected void OnShowComplete()
        {
            moveTween = null;
            SetInteractable(true);
        }

        protected void SetInteractable(bool isInteractable)
        {
            button.interactable = isInteractable;
        }
    }
}
