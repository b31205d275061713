/*
 * Bottom part of the options popup: external link buttons, give up, and save and quit. Save and
 * quit locks input and buttons, starts a run save and waits for the SaveManager's OnSaveComplete
 * event, which Show subscribes to and Hide removes. On completion it shows an hourglass for
 * saveCompleteDelay seconds, then a punched check mark for quitDelayAfterCheckDisplayed seconds,
 * then returns to the main menu and quick-closes the popup. CurrentlySavingGame guards against
 * repeated clicks, disables the buttons in RefreshButtons and stops OptionPopup from closing mid
 * save.
 */
using DG.Tweening;
using Kingdom.Run.Town;
using Kingdom.Application.Save;
using Kingdom.Application.Input;
using Kingdom.Application.Generic;
using System.Collections;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.Option.OptionPopup
{
    public class OptionPopupBetaTestPanel : MonoBehaviour
    {
        [SerializeField, Range(0.1f, 3f)] float checkImgPunchStrength = 0.2f;
        [SerializeField, Range(0.1f, 3f)] float checkImgTweenDuration = 0.3f;
        [SerializeField] float saveCompleteDelay = 1.5f;
        [SerializeField] float quitDelayAfterCheckDisplayed = 1f;
        /// <summary>
        /// Heights applied by RefreshButtons, chosen by whether the main menu is active.
        /// </summary>
        [SerializeField] float bgSubCategoryHeightMainMenu = 1460;
        [SerializeField] float bgSubCategoryHeightGame = 1924;
        [SerializeField] float bgCategoryHeightMainMenu = 1460;
        [SerializeField] float bgCategoryHeightGame = 1924;
        [SerializeField] CanvasGroup allButtonsCanvasGroup;
        [SerializeField] ButtonInteractableImageDisplay discordImageDisplay;
        [SerializeField] ButtonInteractableTextDisplay[] buttonsTextDisplay;
        [SerializeField] CanvasGroup checkImgCanvasGroup;
        [SerializeField] RectTransform checkImgRectTransform;
        [SerializeField] OptionPopupHourglassAnimation hourglassAnimation;
        [SerializeField] Canvas hourglassBGCanvas;
        [SerializeField] RectTransform rectTransformSubCategory;
        [SerializeField] RectTransform rectTransformCategory;
        [SerializeField] GameObject goBottomPanel;

        /// <summary>
        /// Current punch tween of the check image, killed before each visibility change.
        /// </summary>
        private Tweener checkImgDisplayTween;
        
        public bool CurrentlySavingGame { get; protected set; }

        #region Button Click

        public void OnDiscordButtonClick()
        {
            // Opens the URL held by the settings linker through Application.OpenURL; the other
            // link buttons work the same way.
            UnityEngine.Application.OpenURL(TPLib.TPSingleton<SettingsLinker>.Instance.URLLinks.DiscordUrl);
        }

        public void OnPlayerFeedbackButtonClick()
        {
            UnityEngine.Application.OpenURL(TPLib.TPSingleton<SettingsLinker>.Instance.URLLinks.PlayerFeedbacksUrl);
        }

        public void OnReportBugButtonClick()
        {
            UnityEngine.Application.OpenURL(TPLib.TPSingleton<SettingsLinker>.Instance.URLLinks.BugReportUrl);
        }

        public void OnSaveAndQuitButtonClick()
        {
            if(CurrentlySavingGame)
            {
                return;
            }

            // Switches input to the None action map for the duration of the save.
            TPLib.TPSingleton<InputMapManager>.Instance.ChangeActionMap(InputMapManager.Maps.None);
            CurrentlySavingGame = true;
            // RefreshButtons reads the flag just set, so the buttons stop accepting clicks before
            // the save starts.
            RefreshButtons();
            TPLib.TPSingleton<UIApplicationLinker>.Instance.OptionPopup.CloseButton.Hide(true);

            // Completion arrives through OnSaveComplete and CheckSaveComplete, which carry on the
            // quit sequence.
            TPLib.TPSingleton<SaveManager>.Instance.Save(TPLib.TPSingleton<SaveManager>.Instance.RunSerializer, true);
            
            // Hides any check mark left from an earlier save while this one runs.
            SetSaveCompleteCheckVisible(false);
        }

        public void OnGiveUpButtonClick()
        {
            if(CurrentlySavingGame)
            {
                return;
            }

            // Sets up the shared confirmation popup with the give-up texts and a warning, and
            // makes it call GiveUpGame when the player confirms.
            TPLib.TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.Open();
            TPLib.TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.ResetPopup();
            TPLib.TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.ChangeLocaKeys("OptionPopup_GiveUp_ConfirmationPopup_Title", "OptionPopup_GiveUp_ConfirmationPopup_Description", "OptionPopup_GiveUp_ConfirmationPopup_Confirm");
            TPLib.TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.ChangeSettings(new Generic.Popup.ConfirmationPopupSettings()
            {
                HasWarning = true,
                HasToggle = false,
            });

            TPLib.TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.OnConfirm += GiveUpGame;
            TPLib.TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.Refresh();
        }
        
        #endregion

        #region IRefreshable

        public void Refresh()
        {
            RefreshButtons();
        }

        #endregion

        public void Show()
        {
            // Opening resets the saving state and shows the hourglass background, with the
            // hourglass itself and the check mark hidden.
            CurrentlySavingGame = false;
            SetSaveCompleteCheckVisible(false);
            SetHourglassBackgroundVisible(true);
            SetHourglassVisible(false);

            // Remove then add, so repeated Show calls leave one subscription.
            TPLib.TPSingleton<SaveManager>.Instance.OnSaveComplete -= CheckSaveComplete;
            TPLib.TPSingleton<SaveManager>.Instance.OnSaveComplete += CheckSaveComplete;
        }

        public void Hide()
        {
            CurrentlySavingGame = false;
            // Once hidden, a later save completion no longer starts the quit sequence.
            TPLib.TPSingleton<SaveManager>.Instance.OnSaveComplete -= CheckSaveComplete;
        }

        public void RefreshButtons()
        {
            // In the main menu the bottom panel is hidden and both backgrounds take the main menu
            // heights (1460 by default); in game they take 1924.
            goBottomPanel.SetActive(!TPSingleton<SceneLoader>.Instance.IsMainMenuActive());

            rectTransformSubCategory.sizeDelta = new Vector2(rectTransformSubCategory.sizeDelta.x, TPSingleton<SceneLoader>.Instance.IsMainMenuActive() ? bgSubCategoryHeightMainMenu : bgSubCategoryHeightGame);
            rectTransformCategory.sizeDelta = new Vector2(rectTransformCategory.sizeDelta.x, TPSingleton<SceneLoader>.Instance.IsMainMenuActive() ? bgCategoryHeightMainMenu : bgCategoryHeightGame);

            // Buttons accept clicks and raycasts only while the popup is open and no save is
            // running.
            allButtonsCanvasGroup.interactable = (!CurrentlySavingGame && TPSingleton<UIApplicationLinker>.Instance.OptionPopup.IsOpened);
            allButtonsCanvasGroup.blocksRaycasts = (!CurrentlySavingGame && TPSingleton<UIApplicationLinker>.Instance.OptionPopup.IsOpened);

            discordImageDisplay?.Refresh();

            for (int i = 0; i < buttonsTextDisplay.Length; i++)
            {
                buttonsTextDisplay[i].Refresh();
            }
        }

        #region Save Complete

        protected void CheckSaveComplete()
        {
            // Ignores completions while no save and quit is in progress.
            if(CurrentlySavingGame)
            {
                StartCoroutine(DelayCheckSaveComplete());
            }
        }

        protected IEnumerator DelayCheckSaveComplete()
        {
            SetHourglassBackgroundVisible(true);
            SetHourglassVisible(true);

            // With the default timings the hourglass stays up 1.5 s and the check mark 1 s, so the
            // main menu loads 2.5 s after the save completes.
            yield return new WaitForSeconds(saveCompleteDelay);

            SetSaveCompleteCheckVisible(true);
            SetHourglassBackgroundVisible(false);
            SetHourglassVisible(false);

            yield return new WaitForSeconds(quitDelayAfterCheckDisplayed);

            // Cleared before leaving, so the buttons and CanClosePopup no longer see a save in
            // progress.
            CurrentlySavingGame = false;
            RefreshButtons();

            ReturnToMainMenu();
            TPLib.TPSingleton<UIApplicationLinker>.Instance.OptionPopup.QuickClose();
        }

        protected void ReturnToMainMenu()
        {
            TPSingleton<SceneLoader>.Instance.GoBackToMainMenu();
        }

        #endregion

        #region Give Up

        protected void GiveUpGame()
        {
            // Closes the options popup first, which resumes time as its Close does, then opens the
            // town's victory popup.
            TPLib.TPSingleton<UIApplicationLinker>.Instance.OptionPopup.Close();
            TPLib.TPSingleton<TownManager>.Instance.OpenVictoryPopup(true);
        }
        #endregion

        #region Save Complete
        protected void SetSaveCompleteCheckVisible(bool isVisible)
        {
            checkImgCanvasGroup.alpha = isVisible ? 1 : 0;

            checkImgDisplayTween?.Kill();

            if (isVisible)
            {
                // The punch adds up to checkImgPunchStrength on each axis (0.2 by default, so the
                // scale peaks near 1.2) over checkImgTweenDuration, with one vibration and no
                // elasticity.
                checkImgDisplayTween = checkImgRectTransform.DOPunchScale(Vector3.one * checkImgPunchStrength, checkImgTweenDuration, 1, 0);
            }
            else
            {
                checkImgDisplayTween = null;
                // Resets the scale because a killed punch can stop part way through.
                checkImgRectTransform.localScale = Vector3.one;
            }
        }
        #endregion

        #region Hourglass
        protected void SetHourglassVisible(bool isVisible)
        {
            if(isVisible)
            {
                hourglassAnimation.Show();
            }
            else
            {
                hourglassAnimation.Hide();
            }
        }

        protected void SetHourglassBackgroundVisible(bool isVisible)
        {
            hourglassBGCanvas.enabled = isVisible;
        }
        #endregion
    }
}
