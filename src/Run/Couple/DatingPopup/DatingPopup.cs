/*
 * Hosts the dating tabs in a popup and pauses game time while it is open, restoring the earlier
 * pause state on close. Close works in two stages: from a later tab it only returns to the single
 * tab, and from the first tab it closes. FullClose always closes. Closing is refused while a match
 * result is shown or dating scenes are playing. Start subscribes to the town dating space's date
 * resolution, and a successful date fully closes the popup.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Run.Couple.DatingScene;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Slot;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup
{
    public class DatingPopup : Popup
    {
        public DatingPopupMatchResult DatingPopupMatchResult => datingPopupMatchResult;
        public DatingPopupTabsGroup DatingPopupTabsGroup => datingPopupTabsGroup;

        /// <summary>
        /// Captured in Open before time is stopped, so that CloseAndRestoreTime resumes play only
        /// if the game was running when the popup opened.
        /// </summary>
        public bool GamePreviouslyPaused { get; private set; }

        [SerializeField] DatingPopupTabsGroup datingPopupTabsGroup;
        [SerializeField] DatingPopupMatchResult datingPopupMatchResult;

        public override bool CanClosePopup() => base.CanClosePopup() && !DatingPopupMatchResult.IsShown && !DatingScenesPlayer.Instance.AreScenesPlaying;

        /// <summary>
        /// Keeps this popup from opening over an open construction, event or victory popup.
        /// </summary>
        public override bool CanOpenPopup() => base.CanOpenPopup() && !TPSingleton<UILinker>.Instance.ConstructionPopup.CurrentOpened && !TPSingleton<UILinker>.Instance.EventPopup.CurrentOpened && !TPSingleton<UILinker>.Instance.VictoryPopup.CurrentOpened;

        public override void Close()
        {
            // The same guard covers the automatic close after a successful date, so that close is
            // skipped while scenes or the match result are still showing.
            if (!CanClosePopup())
                return;

            if (DatingPopupTabsGroup.IsOnFirstTab)
                CloseAndRestoreTime();
            else
                DatingPopupTabsGroup.GoToSingleTab();
        }

        public void FullClose()
        {
            if (!CanClosePopup())
                return;

            if (!DatingPopupTabsGroup.IsOnFirstTab)
                DatingPopupTabsGroup.GoToSingleTab();
            CloseAndRestoreTime();
        }

        public override void Open()
        {
            if (!CanOpenPopup())
                return;

            base.Open();
            datingPopupTabsGroup.Show();
            TriggerOnPopupTabOpened(datingPopupTabsGroup.CurrentTabIndex);
            // This must be read before Play(false) below changes the speed state; reading it
            // afterwards would lose the player's previous setting.
            GamePreviouslyPaused = TPSingleton<TimeManager>.Instance.AvailableSpeedsList.IsPaused;
            TPSingleton<TimeManager>.Instance.Play(false);
        }

        public override void Refresh()
        {
            DatingPopupTabsGroup.Refresh();
        }

        protected void CloseAndRestoreTime()
        {
            base.Close();
            // Closing also takes the submitted villager back out of the dating space's single
            // slot.
            TPSingleton<TownManager>.Instance.DatingOwner.DatingSpace.SingleSpace.UnSubmitVillager();
            DatingPopupTabsGroup.Hide();
            TPSingleton<TimeManager>.Instance.Play(!GamePreviouslyPaused);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The TownManager may already be gone during teardown, so the unsubscribe is guarded.
            if ( TPSingleton<TownManager>.Exist() )
                TPSingleton<TownManager>.Instance.DatingOwner.DatingSpace.OnResolvingDate -= CheckOnResolvingDate;
        }

        protected override void Start()
        {
            base.Start();
            TPSingleton<TownManager>.Instance.DatingOwner.DatingSpace.OnResolvingDate += CheckOnResolvingDate;
        }

        void CheckOnResolvingDate(bool isDateSuccessful )
        {
            // A failed date leaves the popup open.
            if (isDateSuccessful)
                FullClose();
        }
    }
}
