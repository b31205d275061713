/*
 * Plays the recruitment animation whenever the female or the male recruitment slot reports a
 * recruited neighbour. LaunchAnimation shows the holder, plays the animator state, records whether
 * time was already paused and then stops time; AnimationFinished hides the holder and restarts
 * time only if it was running before the launch.
 */
using DG.Tweening;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager;
using TPLib;
using UnityEngine;
using Kingdom.Run.Neighbourhood.Neighbour;

namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
    public class NeighbourhoodPopupRecruitmentAnimation : MonoBehaviour
    {
        #region Exposed variables
        [SerializeField] private GameObject holder;
        [SerializeField] private Animator recruitmentAnimator;
        #endregion

        /// <summary>
        /// The pause state at launch, restored by AnimationFinished so an animation does not
        /// unpause a game the player had paused.
        /// </summary>
        private bool gamePreviouslyPaused;

        public void Start()
        {
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.FemaleRecruitmentSlot.OnNeighbourRecruited += LaunchAnimation;
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.MaleRecruitmentSlot.OnNeighbourRecruited += LaunchAnimation;
            // The holder starts hidden and is shown only while an animation plays.
            holder.SetActive(false);
        }

        public void LaunchAnimation()
        {
            holder.SetActive(true);
            recruitmentAnimator.Play("Animation");
            // Read before Play(false) changes the time state; read afterwards it would always
            // record the stop applied here.
            gamePreviouslyPaused = TPSingleton<TimeManager>.Instance.AvailableSpeedsList.IsPaused;
            TPSingleton<TimeManager>.Instance.Play(false);
        }

        public void AnimationFinished()
        {
            holder.SetActive(false);
            // If the game was paused at launch this passes false and time stays stopped; otherwise
            // it passes true and time resumes.
            TPSingleton<TimeManager>.Instance.Play(!gamePreviouslyPaused);
        }
        private void OnDestroy()
        {
            if (TPSingleton<NeighbourhoodManager>.Exist())
            {
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.FemaleRecruitmentSlot.OnNeighbourRecruited -= LaunchAnimation;
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.MaleRecruitmentSlot.OnNeighbourRecruited -= LaunchAnimation;
            }
        }
    }
}
