/*
 * Shows or hides an hourglass animation through the canvas group alpha, with the Animator enabled
 * only while it is visible.
 */
using UnityEngine;

namespace Kingdom.Application.Option.OptionPopup
{
    public class OptionPopupHourglassAnimation : MonoBehaviour
    {
        public static class Constants
        {
            public const string AnimatedHourglassState = "Hourglass Flowing";
        }

        [SerializeField] Animator animator;
        [SerializeField] CanvasGroup canvasGroup;

        public void Show(bool restartAnimation = true)
        {
            canvasGroup.alpha = 1;

            // Only a disabled animator is restarted; calling Show while already shown leaves the
            // animation running.
            if (!animator.enabled)
            {
                animator.enabled = true;

                if (restartAnimation)
                {
                    RestartAnimation();
                }
            }
        }

        public void RestartAnimation()
        {
            // Layer -1 plays the first state with this name, and time 0 starts it from the
            // beginning.
            animator.Play(Constants.AnimatedHourglassState, -1, 0);
        }

        public void Hide()
        {
            canvasGroup.alpha = 0;

            if (animator.enabled)
            {
                animator.enabled = false;
            }
        }
    }
}
