/*
 * Options popup that pauses the run while it is open and restores the earlier pause state when it
 * closes. Opening is gated: the base check must pass, the OpenedPopup count must be zero, no scene
 * load may be running, and a short delay started in Start must have elapsed. While closed it
 * listens for the input cancel action to open itself, and it drops that listener while open.
 * Closing also hides the beta panel and saves the option data. SwitchScene resets the anchor and
 * reruns Start, so the delay and the listener apply again after a scene change.
 */
using DG.Tweening;
using Kingdom.Application.Save;
using Kingdom.Application.Input;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using System.Collections;
using TPLib.Localization.Fonts;
using UnityEngine;
using TPLib;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;

namespace Kingdom.Application.Option.OptionPopup
{
    public class OptionPopup : Generic.Popup.Popup
    {
        [SerializeField] OptionPopupBetaTestPanel betaPanel;
        [SerializeField] OptionAudioPanel optionAudioPanel;
        [SerializeField] OptionGraphicsPanel optionGraphicsPanel;
        [SerializeField] OptionPopupCloseButton closeButton;
        [SerializeField] RectTransform rectTransform;
        [SerializeField] FontLocalizedParent fontLocalizedParent;
        [SerializeField] float durationPauseDuringSceneLoading = 0.5f;

        /// <summary>
        /// Pause state captured in Open and used in Close, so the game resumes only if it was
        /// running before.
        /// </summary>
        bool gamePreviouslyPaused;
        /// <summary>
        /// Starts true so the popup cannot open until WaitForSceneToLoad clears it.
        /// </summary>
        bool pauseDuringSceneLoading = true;
        Vector2 baseAnchorPosition;

        public OptionPopupBetaTestPanel BetaPanel => betaPanel;
        public OptionPopupCloseButton CloseButton => closeButton;

        #region Popup

        public override bool CanClosePopup()
        {
            // Blocks closing while the beta panel is running save and quit.
            return base.CanClosePopup() && !BetaPanel.CurrentlySavingGame;
        }

        public override bool CanOpenPopup()
        {
            return base.CanOpenPopup() && OpenedPopup.Count == 0 && !TPSingleton<SceneLoader>.Instance.IsLoading && !pauseDuringSceneLoading;
        }

        public override void Close()
        {
            if (!CanClosePopup())
            {
                return;
            }

            base.Close();

            AddOpenEvent();

            BetaPanel.RefreshButtons();

            if(TPSingleton<TimeManager>.Exist() && !TPSingleton<SceneLoader>.Instance.IsMainMenuActive())
            {
                // Play(!gamePreviouslyPaused) keeps a game that was paused before opening paused
                // and resumes one that was running.
                TPSingleton<TimeManager>.Instance.Play(!gamePreviouslyPaused);
            }

            BetaPanel.Hide();
            TPSingleton<SaveManager>.Instance.Save(TPSingleton<SaveManager>.Instance.OptionSerializer, false);

            fontLocalizedParent.UnregisterChildren();
        }

        public override void Open()
        {
            if (!CanOpenPopup())
            {
                return;
            }

            base.Open();

            // Removes the cancel-to-open listener for as long as the popup is open; Close adds it
            // back.
            RemoveOpenEvent();

            if (TPSingleton<TimeManager>.Exist() && !TPSingleton<SceneLoader>.Instance.IsMainMenuActive())
            {
                gamePreviouslyPaused = TPSingleton<TimeManager>.Instance.AvailableSpeedsList.IsPaused;
                TPSingleton<TimeManager>.Instance.Play(false);
            }

            BetaPanel.Show();
            CloseButton.Show(false);
            fontLocalizedParent.RegisterChildren();
            fontLocalizedParent.RefreshChildren();
        }

        #endregion

        #region IRefreshable
        public override void Refresh()
        {
            BetaPanel.Refresh();
            optionAudioPanel.Refresh();
            optionGraphicsPanel.Refresh();
        }

        #endregion

        public override void QuickClose()
        {
            base.QuickClose();

            // Shows the close button at once, without a tween, so it is usable again after save
            // and quit hid it.
            TPSingleton<UIApplicationLinker>.Instance.OptionPopup.CloseButton.Show(true);
            if(TPSingleton<TimeManager>.Exist())
            {
                TPSingleton<TimeManager>.Instance.Play(false);
            }
        }

        public void SwitchScene()
        {
            rectTransform.anchoredPosition = baseAnchorPosition;
            Start();
        }

        #region MonoBehaviour

        public void Awake()
        {
            // Stores the layout position from Awake so SwitchScene can put the popup back there.
            baseAnchorPosition = rectTransform.anchoredPosition;
        }
        protected override void Start()
        {
            base.Start();
            AddOpenEvent();
            StartCoroutine(WaitForSceneToLoad());
        }

        #endregion

        private IEnumerator WaitForSceneToLoad()
        {
            pauseDuringSceneLoading = true;
            // With the default 0.5 s, Open and the cancel shortcut are refused for half a second
            // after each Start.
            yield return new WaitForSeconds(durationPauseDuringSceneLoading);
            pauseDuringSceneLoading = false;
        }

        #region Event Management

        private void AddOpenEvent()
        {
            if (TPSingleton<InputActionManager>.Exist())
            {
                // Removing before adding leaves at most one subscription even though both Start
                // and Close call this.
                TPSingleton<InputActionManager>.Instance.OnCancelPerformed -= OpenAndRefresh;
                TPSingleton<InputActionManager>.Instance.OnCancelPerformed += OpenAndRefresh;
            }
        }

        private void OpenAndRefresh()
        {
            if (!CanOpenPopup())
            {
                return;
            }

            // Cancel does not open the options over the credits or meta unlock views.
            if(TPSingleton<SceneLoader>.Instance.IsCreditsViewActive() || TPSingleton<SceneLoader>.Instance.IsMetaUnlockViewActive())
            {
                return;
            }

            Open();
            Refresh();
        }

        private void RemoveOpenEvent()
        {
            if (TPSingleton<InputActionManager>.Exist())
            {
                TPSingleton<InputActionManager>.Instance.OnCancelPerformed -= OpenAndRefresh;
            }
        }
        
        #endregion
    }
}
