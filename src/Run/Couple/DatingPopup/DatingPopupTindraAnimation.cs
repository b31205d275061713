/*
 * Drives one Animator by state name. Show enables it if needed and plays the named state, such as
 * the Idle constant, while Hide disables it so it stops updating.
 */
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup
{
    public class DatingPopupTindraAnimation : MonoBehaviour
    {
        public static class Constants
        {
            /// <summary>
            /// These strings are passed to Animator.Play as state names.
            /// </summary>
            public const string Dating3 = "Dating3";
            public const string Dating2 = "Dating2";
            public const string Dating1 = "Dating1";
            public const string Idle = "Idle";
        }

        [SerializeField]
        private Animator animator = default;

        public void Show(string animationName)
        {
            if (!animator.enabled)
            {
                animator.enabled = true;
            }
            animator.Play(animationName);
        }


        public void Hide()
        {
            if (animator.enabled)
            {
                animator.enabled = false;
            }
        }
    }
}
