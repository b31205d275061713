/*
 * Runs the title screen. On the first visit it plays a splash tween that fades two logos in and
 * scrolls the splash and menu holders into place, then restores clicks and the menu input map.
 * Every click handler returns early unless CanUseMenu holds; otherwise it opens popups, loads
 * views, opens URLs or starts a run. A new run goes through a confirmation when a run save exists,
 * then through the run settings popup, whose play event calls StartNewRun. Corruption and
 * incompatibility events from the run serializer open a confirmation whose confirm button also
 * calls StartNewRun.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using Kingdom.Application.Extension;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Application.Generic.Sound;
using Kingdom.Application.Input;
using Kingdom.Application.Option;
using Kingdom.Application.RunSettings;
using Kingdom.Application.Save;
using Sirenix.OdinInspector;
using TPLib;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Kingdom.Menu.MainMenu
{
    public class MainMenu : SerializedMonoBehaviour
    {
        /// <summary>
        /// Disabled while the splash plays and once a run start succeeds, so menu buttons stop
        /// receiving clicks; it is turned back on only by LaunchSplashAnimationEnded.
        /// </summary>
        [SerializeField]
        private GraphicRaycaster mainMenuRaycaster;
        [SerializeField]
        private UrlLinkSettings optionBetaTestSettings;
        /// <summary>
        /// Passed as the delay to StartRestartRun when a new run is started.
        /// </summary>
        [SerializeField, Range(0, 5f)]
        private float loadWaitDelay = 0.5f;
        [SerializeField]
        private GameObject continueGameObject;
        [SerializeField]
        private MainMenuRunSettingsPopup runSettingsPopup;
        [SerializeField]
        private Image normalLogo;
        [SerializeField]
        private Image supporterLogo;
        [SerializeField]
        private Transform transHolderSplash;
        [SerializeField]
        private Transform transHolderMainMenu;
        [SerializeField]
        private Image imageSolrotixLogo;
        [SerializeField]
        private Image imageFmodLogo;
        /// <summary>
        /// Local Y the splash holder is moved to before the splash sequence runs; the sequence then
        /// scrolls it to 0.
        /// </summary>
        [SerializeField]
        private float positionCameraYStart;
        /// <summary>
        /// Offset added to the menu holder's current local X at splash start; the tween moves it
        /// back. For example, a holder at X 0 with offset 1920 starts at 1920 and scrolls to 0.
        /// </summary>
        [SerializeField]
        private float positionMainMenuXStart;
        [SerializeField]
        private float delayStart;
        [SerializeField]
        private float fadeLogoTime;
        [SerializeField]
        private float delayAfterFade;
        [SerializeField]
        private float cameraScrollTime;
        [SerializeField]
        private Ease cameraScrollEase;
        /// <summary>
        /// Used with Insert, so it is an absolute time from the start of the sequence, not a delay
        /// after the previous step; the menu scroll can overlap the logo fades or the camera
        /// scroll.
        /// </summary>
        [SerializeField]
        private float delayMainMenuScroll;
        [SerializeField]
        private float mainMenuScrollTime;
        [SerializeField]
        private Ease mainMenuScrollEase;
        [SerializeField]
        private StudioEventEmitter splashScreenEmitter;
        [SerializeField]
        private bool playSplashScreenSequenceEditor = true;

        /// <summary>
        /// True only when no popup is open, the main menu scene is active and no scene load is
        /// running; this keeps clicks behind a popup or during loading from acting.
        /// </summary>
        public bool CanUseMenu => Kingdom.Application.Generic.Popup.Popup.OpenedPopup.Count == 0 && TPSingleton<SceneLoader>.Instance.IsMainMenuActive() && !TPSingleton<SceneLoader>.Instance.IsLoading;

        /// <summary>
        /// Splash tween; each LaunchSplashAnimation call stores a new sequence here.
        /// </summary>
        private Sequence sequence;


        #region ButtonsEvents

        public void OnContinueClick()
        {
            if (!CanUseMenu) { return; }

            // Passing true makes StartLoadRun load the existing run save instead of building new
            // run settings.
            StartLoadRun(true);
        }

        public void OnNewRunClick()
        {
            if (!CanUseMenu) { return; }

            // The confirmation step appears only when a run save file exists; without one, the
            // settings popup opens directly.
            var hasSave = TPSingleton<SaveManager>.Instance.RunSerializer.IsFileExists();
            if (hasSave)
            {
                DisplayNewRunConfirmation();
            }
            else
            {
                DisplayRunSettingsPopup();
            }
        }

        public void OnMetaUnlockClick()
        {
            if (!CanUseMenu) { return; }
            TPSingleton<SceneLoader>.Instance.LoadMetaUnlockView();
        }

        public void OnOptionClick()
        {
            if (!CanUseMenu) { return; }
            // Open comes before Refresh, so the popup's contents are refreshed once it is shown.
            TPSingleton<UIApplicationLinker>.Instance.OptionPopup.Open();
            TPSingleton<UIApplicationLinker>.Instance.OptionPopup.Refresh();
        }

        public void OnCreditsClick()
        {
            if (!CanUseMenu) { return; }
            TPSingleton<SceneLoader>.Instance.LoadCreditsView();
        }

        public void OnGiveFeedbackClick()
        {
            if (!CanUseMenu) { return; }
            // Every link button reads its URL from the same settings asset.
            UnityEngine.Application.OpenURL(optionBetaTestSettings.PlayerFeedbacksUrl);
        }

        public void OnReportBugClick()
        {
            if (!CanUseMenu) { return; }
            UnityEngine.Application.OpenURL(optionBetaTestSettings.BugReportUrl);
        }

        public void OnDiscordClick()
        {
            if (!CanUseMenu) { return; }
            UnityEngine.Application.OpenURL(optionBetaTestSettings.DiscordUrl);
        }

        public void OnTwitterClick()
        {
            if (!CanUseMenu) { return; }
            UnityEngine.Application.OpenURL(optionBetaTestSettings.TwitterUrl);
        }

        public void OnInstagramClick()
        {
            if (!CanUseMenu) { return; }
            UnityEngine.Application.OpenURL(optionBetaTestSettings.InstagramUrl);
        }

        public void OnQuitClick()
        {
            if (!CanUseMenu) { return; }
            TPSingleton<SceneLoader>.Instance.QuitApplication();
        }

        #endregion


        #region DisplayBoxes

        protected void DisplayRunSettingsPopup()
        {
            // Refreshed before opening, so the popup appears with current data.
            runSettingsPopup.Refresh();
            runSettingsPopup.Open();
        }

        protected void DisplayNewRunConfirmation()
        {
            // The shared confirmation popup is opened and reset first, then given its texts,
            // warning flag and confirm handler; Refresh comes last so it displays the new values.
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.Open();
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.ResetPopup();
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.ChangeLocaKeys(
                "MainMenu_ConfirmationPopup_Title",
                "MainMenu_ConfirmationPopup_Description",
                "MainMenu_ConfirmationPopup_Confirm",
                null,
                null);
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.ChangeSettings(new ConfirmationPopupSettings()
            {
                HasWarning = true,
            });
            // Confirming leads to the run settings popup rather than straight into a run, so the
            // player still chooses settings.
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.OnConfirm += DisplayRunSettingsPopup;
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.Refresh();
        }

        private void DisplayIncompatibilityConfirmation()
        {
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.Open();
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.ResetPopup();
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.ChangeLocaKeys(
                "Loading_ConfirmationPopup_Incompatibility_Title",
                "Loading_ConfirmationPopup_Incompatibility_Description",
                "Loading_ConfirmationPopup_NewGame",
                null,
                null);
            // The description gets two parameters: the saved run's application number, or "?" when
            // the save has no version config, followed by the current application number.
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.ChangeDescriptionParams(new object[] {
                TPSingleton<SaveManager>.Instance.RunSerializer.RunVersionConfig == null ?
                "?" :
                TPSingleton<SaveManager>.Instance.RunSerializer.RunVersionConfig.GetApplicationNumber(),
                TPSingleton<SettingsLinker>.Instance.ApplicationVersionConfig.GetApplicationNumber()
            });
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.ChangeSettings(new ConfirmationPopupSettings()
            {
                HasWarning = true,
            });
            // Here confirming starts a new run immediately, skipping the run settings popup.
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.OnConfirm += StartNewRun;
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.Refresh();
        }

        private void DisplayCorruptionConfirmation()
        {
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.Open();
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.ResetPopup();
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.ChangeLocaKeys(
                "Loading_ConfirmationPopup_Corruption_Title",
                "Loading_ConfirmationPopup_Corruption_Description",
                "Loading_ConfirmationPopup_NewGame",
                null,
                null);
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.ChangeSettings(new ConfirmationPopupSettings()
            {
                HasWarning = true,
            });
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.OnConfirm += StartNewRun;
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.Refresh();
        }


        #endregion


        private void Awake()
        {
            // Continue is shown only when a run save file exists at the moment the menu wakes.
            continueGameObject.SetActive(TPSingleton<SaveManager>.Instance.RunSerializer.IsFileExists());

            // Exactly one logo is enabled, chosen by whether the supporter edition is present.
            normalLogo.enabled = !ExtensionManager.HasSupporterEdition();
            supporterLogo.enabled = ExtensionManager.HasSupporterEdition();

            TPSingleton<UIApplicationLinker>.Instance.OptionPopup.SwitchScene();

            // The settings popup's play button starts the run through this menu, which owns the
            // raycaster and the load call.
            runSettingsPopup.OnPlayButtonClicked += StartNewRun;

            // Both subscriptions are removed in OnDestroy, for as long as the SaveManager
            // singleton still exists.
            TPSingleton<SaveManager>.Instance.RunSerializer.OnLoadCorruption += DisplayCorruptionConfirmation;
            TPSingleton<SaveManager>.Instance.RunSerializer.OnLoadIncompatibility += DisplayIncompatibilityConfirmation;
        }

        private void Start()
        {
            // The flag is kept on the SceneLoader singleton, so later returns to the main menu
            // skip the splash and only switch input to the menu map.
            if (!TPSingleton<SceneLoader>.Instance.HasShowedSplashScreen)
            {
                LaunchSplashAnimation();
                TPSingleton<SceneLoader>.Instance.HasShowedSplashScreen = true;
            }
            else
            {
                TPSingleton<InputMapManager>.Instance.ChangeActionMap(InputMapManager.Maps.Menu);
            }
        }

        private void OnDestroy()
        {
            // This unsubscribe needs no existence check because the popup is a serialized
            // reference and not a singleton.
            runSettingsPopup.OnPlayButtonClicked -= StartNewRun;

            // Exist skips the unsubscribe when no SaveManager singleton is present at destroy
            // time.
            if (TPSingleton<SaveManager>.Exist())
            {
                TPSingleton<SaveManager>.Instance.RunSerializer.OnLoadCorruption -= DisplayCorruptionConfirmation;
                TPSingleton<SaveManager>.Instance.RunSerializer.OnLoadIncompatibility -= DisplayIncompatibilityConfirmation;
            }
        }

        /// <summary>
        /// With tryWithSave false, settings are built from the main menu, the application
        /// serializer is saved, clicks are blocked and the run restarts after loadWaitDelay. With
        /// true, the run save is loaded and clicks are blocked only if TryLoad succeeds, so a
        /// failed load leaves the menu usable.
        /// </summary>
        private void StartLoadRun(bool tryWithSave = false)
        {
            if (!tryWithSave)
            {
                TPSingleton<RunSettingsManager>.Instance.InitRunSettingsFromMainMenu();
                TPSingleton<SaveManager>.Instance.Save(TPSingleton<SaveManager>.Instance.ApplicationSerializer, false);
            }

            if (tryWithSave)
            {
                var isSuccess = TPSingleton<SaveManager>.Instance.TryLoad(TPSingleton<SaveManager>.Instance.RunSerializer);
                if (isSuccess)
                {
                    mainMenuRaycaster.enabled = false;
                }
            }
            else
            {
                mainMenuRaycaster.enabled = false;
                TPSingleton<SceneLoader>.Instance.StartRestartRun(delay: loadWaitDelay);
            }
        }

        private void StartNewRun()
        {
            StartLoadRun(tryWithSave: false);
        }

        private IEnumerator WaitStartRun(bool tryWithSave = false)
        {
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// The context menu entry lets the splash be replayed from the component's menu.
        /// </summary>
        [ContextMenu("LaunchSplashAnimation")]
        private void LaunchSplashAnimation()
        {
            // The splash input map keeps menu actions inactive, and the raycaster is disabled,
            // until LaunchSplashAnimationEnded restores both.
            TPSingleton<InputMapManager>.Instance.ChangeActionMap(InputMapManager.Maps.Splash);
            mainMenuRaycaster.enabled = false;
            // The original X is captured before the offset is applied, because the menu scroll
            // tween returns to this value.
            var mainMenuPositionX = transHolderMainMenu.localPosition.x;
            transHolderSplash.localPosition = new Vector3(transHolderSplash.localPosition.x, positionCameraYStart, transHolderSplash.localPosition.z);
            transHolderMainMenu.localPosition = new Vector3(mainMenuPositionX + positionMainMenuXStart, transHolderMainMenu.localPosition.y, transHolderMainMenu.localPosition.z);
            // Both logos are made fully transparent white so the DOFade steps fade them in from
            // alpha 0.
            imageSolrotixLogo.color = new Color(1, 1, 1, 0);
            imageFmodLogo.color = new Color(1, 1, 1, 0);
            sequence = DOTween.Sequence();
            // Steps run one after another. For example, with delayStart 1, fadeLogoTime 0.5 and
            // delayAfterFade 0.5, the logos fade over 1 to 2 and the camera scroll starts at 2.5.
            // The inserted menu scroll starts at delayMainMenuScroll, and completion fires after
            // the later of the two scrolls ends.
            sequence.AppendInterval(delayStart)
                .Append(imageSolrotixLogo.DOFade(1, fadeLogoTime))
                .Append(imageFmodLogo.DOFade(1, fadeLogoTime))
                .AppendInterval(delayAfterFade)
                .Append(transHolderSplash.DOLocalMoveY(0, cameraScrollTime).SetEase(cameraScrollEase).OnPlay(PlaySplashScreenSound))
                .Insert(delayMainMenuScroll, transHolderMainMenu.DOLocalMoveX(mainMenuPositionX, mainMenuScrollTime).SetEase(mainMenuScrollEase))
                .OnComplete(LaunchSplashAnimationEnded);
        }

        private void PlaySplashScreenSound()
        {
            // Unity's object-to-bool conversion treats an unassigned or destroyed emitter as
            // false, so nothing is played in that case.
            if (splashScreenEmitter)
            {
                TPSingleton<SoundManager>.Instance.UISFXPlayer.PlayUISFX(splashScreenEmitter);
            }
        }

        private void LaunchSplashAnimationEnded()
        {
            // Restores exactly what LaunchSplashAnimation turned off: raycasting and the menu
            // input map.
            mainMenuRaycaster.enabled = true;
            TPSingleton<InputMapManager>.Instance.ChangeActionMap(InputMapManager.Maps.Menu);
        }
    }
}
