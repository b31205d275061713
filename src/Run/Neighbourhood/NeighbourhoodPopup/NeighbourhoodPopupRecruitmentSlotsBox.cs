/*
 * Holds the female and male recruitment slot displays and switches between the unlocked and locked
 * canvas groups according to recruitment availability. Refresh binds each display to the matching
 * slot of the neighbour recruitment, redraws the slots and passes both candidate villagers to the
 * popup's neighbour list. Availability changes and the end of the proposal timer both come through
 * CheckRecruitmentAvailableChanged. Slot work only happens between Show and Hide; while
 * recruitment is available, a slot flagged MustBeReset is reset instead of redrawn.
 */
using System.Collections;
using Framework;
using Kingdom.Application.Generic;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
    public class NeighbourhoodPopupRecruitmentSlotsBox : MonoBehaviour
    {
        #region Exposed variables
        [SerializeField] private CanvasGroup unlockedCanvasGroup;
        [SerializeField] private NeighbourhoodPopupRecruitmentSlot femaleRecruitmentSlot;
        [SerializeField] private NeighbourhoodPopupRecruitmentSlot maleRecruitmentSlot;
        [SerializeField] private CanvasGroup lockedCanvasGroup;
        /// <summary>
        /// Seconds that WaitRefreshLock waits before redrawing the lock state.
        /// </summary>
        [SerializeField] private float waitRefreshDelay = 2.5f;
        #endregion

        private bool displayed;
        /// <summary>
        /// Kept so a pending delayed lock refresh can be stopped before the lock state is drawn
        /// again.
        /// </summary>
        private Coroutine waitRefeshLockCoroutine;

        public void Hide()
        {
            femaleRecruitmentSlot.Hide();
            maleRecruitmentSlot.Hide();
            displayed = false;
        }

        public void Show()
        {
            femaleRecruitmentSlot.Show();
            maleRecruitmentSlot.Show();
            displayed = true;
        }

        public void Refresh()
        {
            femaleRecruitmentSlot.ChangeVillagerSlot(TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.FemaleRecruitmentSlot);
            maleRecruitmentSlot.ChangeVillagerSlot(TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.MaleRecruitmentSlot);
            // RefreshRecruitmentSlots only updates the list while displayed, so this call keeps
            // the neighbour list current while the box is hidden too.
            RefreshRecruitmentSlots();
            RefreshListVillagers();
        }

        protected void RefreshRecruitmentSlots(bool afterRecruitmentAvailableChanged = false)
        {
            if (displayed)
            {
                RefreshLockDisplay(afterRecruitmentAvailableChanged);

                // Both displays are bound together in Refresh, so the female display's slot stands
                // for both here.
                if (TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.IsRecruitmentAvailable && femaleRecruitmentSlot.RecruitmentSlot != null)
                {
                    if (femaleRecruitmentSlot.RecruitmentSlot.MustBeReset)
                    {
                        femaleRecruitmentSlot.RecruitmentSlot.Reset();
                    }
                    else
                    {
                        femaleRecruitmentSlot.Refresh();
                    }

                    if (maleRecruitmentSlot.RecruitmentSlot.MustBeReset)
                    {
                        maleRecruitmentSlot.RecruitmentSlot.Reset();
                    }
                    else
                    {
                        maleRecruitmentSlot.Refresh();
                    }
                }

                RefreshListVillagers();
            }
        }

        protected void RefreshLockDisplay(bool afterRecruitmentAvailableChanged)
        {
            // A pending delayed refresh is cancelled first so it cannot later overwrite the state
            // drawn now.
            if (waitRefeshLockCoroutine != null)
            {
                StopCoroutine(waitRefeshLockCoroutine);
                waitRefeshLockCoroutine = null;
            }
            // When recruitment has just become unavailable, the unlocked group stops taking clicks
            // at once, then the method runs again with false, which skips this branch and shows
            // the locked group, so the recursion goes only one level deep.
            if (afterRecruitmentAvailableChanged && !TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.IsRecruitmentAvailable)
            {
                unlockedCanvasGroup.blocksRaycasts = false;
                RefreshLockDisplay(false);
                return;
            }

            // Exactly one of the two groups is displayed, chosen by availability.
            unlockedCanvasGroup.Display(TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.IsRecruitmentAvailable);
            lockedCanvasGroup.Display(!TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.IsRecruitmentAvailable);
        }

        protected void RefreshListVillagers()
        {
            // Reads the villagers from the bound slots, so Refresh must have bound both displays
            // before this runs.
            TPSingleton<UILinker>.Instance.NeighbourhoodPopup.SetListNeighbourVillagers(femaleRecruitmentSlot.VillagerSlot.Villager, maleRecruitmentSlot.VillagerSlot.Villager);
        }

        protected IEnumerator WaitRefreshLock()
        {
            yield return new WaitForSeconds(waitRefreshDelay);
            RefreshLockDisplay(false);
            waitRefeshLockCoroutine = null;
        }

        protected void CheckRecruitmentAvailableChanged()
        {
            // Passes true so the lock display handles the switch to unavailable.
            RefreshRecruitmentSlots(true);
        }

        protected void Start()
        {
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.OnRecruitmentAvailableChanged += CheckRecruitmentAvailableChanged;
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.OnNewProposalTimerEnded += CheckRecruitmentAvailableChanged;
        }
        protected void OnDestroy()
        {
            if (TPSingleton<NeighbourhoodManager>.Exist())
            {
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.OnRecruitmentAvailableChanged -= CheckRecruitmentAvailableChanged;
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.OnNewProposalTimerEnded -= CheckRecruitmentAvailableChanged;
            }
        }
    }
}
