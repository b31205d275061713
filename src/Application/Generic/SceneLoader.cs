/*
 * A singleton manager that switches between the main menu, town, road, meta-unlock and credits
 * scenes by build index, and announces which one became active or inactive. Full loads set
 * IsLoading and fire OnStartLoading, then clear the flag and fire OnFinishLoading in the async
 * completion callback. Town and road stay loaded together additively, so switching between them
 * only changes the active scene. A run restart loads town, adds road, sets up run managers from an
 * optional save, and fires OnRunStarted at least two frames later. Awake does the application-wide
 * setup.
 */
using System;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Application.Input;
using Kingdom.Application.MetaUnlock;
using Kingdom.Application.RunSettings;
using Kingdom.Application.Save;
using Kingdom.Run.Neighbourhood;
using static Kingdom.Run.Resource.ResourceProduction;
using Kingdom.Run.Town;
using Kingdom.Run.Tutorial;
using Kingdom.Run.Villager.Identity.Portrait;
using Kingdom.Run.Tutorial;
using Framework;
using TPLib;
using TPLib.Debugging;
using TPLib.Log;
using Kingdom.Run.Timing;
using UnityEngine;
using UnityEngine.SceneManagement;
using Kingdom.Run.TrackedData;
using Framework.Steam;
using Kingdom.Application.Loading;
using Kingdom.Application.Demo;
using Kingdom.Run.Achievements;

namespace Kingdom.Application.Generic
{
    public class SceneLoader : Manager<SceneLoader>
    {
        #region Properties
        public event Action OnFinishLoading = () => { };

        public event Action OnRunStarted = () => { };

        public event Action OnRestart = () => { };

        public event Action OnStartLoading = () => { };

        /// <summary>
        /// The bool is true when that scene has just become active and false when it is being left.
        /// </summary>
        public event Action<bool> OnMainMenuLoaded = (bool a) => { };

        public event Action<bool> OnRoadLoaded = (bool a) => { };

        public event Action<bool> OnTownLoaded = (bool a) => { };

        public event Action<bool> OnMetaUnlockLoaded = (bool a) => { };

        public event Action<bool> OnCreditsLoaded = (bool a) => { };

        public bool IsLoading { get; private set; }

        public LoadingOverlayDisplayer LoadingOverlayDisplayer => this.loadingOverlayDisplayer;

        /// <summary>
        /// This is the active scene, not the most recently loaded one. With town and road both
        /// loaded, only the active one counts.
        /// </summary>
        public Scene LoadedScene => SceneManager.GetActiveScene();

        /// <summary>
        /// Exist is checked first, so Instance is never read when no TownManager exists.
        /// </summary>
        public bool CanGoToRoadView => TPSingleton<TownManager>.Exist()
            && TPSingleton<TownManager>.Instance.Road != null
            && TPSingleton<TownManager>.Instance.Road.IsAccessibleToPlayer;
        #endregion Properties

        #region Attributes
        [SerializeField] private int townSceneIndex = 1;

        [SerializeField] private int roadSceneIndex = 2;

        [SerializeField] private int metaUnlockSceneIndex = 3;

        [SerializeField] private int creditsSceneIndex = 4;

        /// <summary>
        /// Left unset, this is 0, the first scene in build settings.
        /// </summary>
        [SerializeField] private int mainMenuSceneIndex;

        [SerializeField] private ApplicationVersionLinker applicationVersionWriter;

        [SerializeField] private LoadingOverlayDisplayer loadingOverlayDisplayer;
        #endregion Attributes

        #region Fields
        [HideInInspector] public bool HasShowedSplashScreen = false;
        #endregion Fields

        #region Methods
        /// <summary>
        /// Switching is refused in the main menu, while any popup is open, while the tutorial locks
        /// actions, or when the road is not accessible.
        /// </summary>
        public bool CanSwitchRunView() => !IsMainMenuActive()
            && Popup.Popup.OpenedPopup.Count == 0 
            && !TutorialManager.IsLockingPlayerActions 
            && CanGoToRoadView;

        public bool IsMainMenuActive() => LoadedScene.buildIndex == mainMenuSceneIndex;
        public bool IsRoadViewActive() => LoadedScene.buildIndex == roadSceneIndex;
        public bool IsTownViewActive() => LoadedScene.buildIndex == townSceneIndex;
        public bool IsMetaUnlockViewActive() => LoadedScene.buildIndex == metaUnlockSceneIndex;
        public bool IsCreditsViewActive() => LoadedScene.buildIndex == creditsSceneIndex;
        public bool IsSceneActive(int index) => LoadedScene.buildIndex == index;
        public void GoBackToMainMenu()
        {
            Log($"Try going back to main menu from {LoadedScene.name}");

            IsLoading = true;
            OnStartLoading();
            if (IsTownViewActive())
            {
                OnTownLoaded(false);
            }
            else if (IsRoadViewActive())
            {
                OnRoadLoaded(false);
            }

            // OpenedPopup is static, so it is cleared once the new scene is in place. Otherwise
            // IsFocused and CanSwitchRunView would still count popups from the old scene.
            SceneManager.LoadSceneAsync(this.mainMenuSceneIndex).completed += (asyncOp) =>
            {
                Popup.Popup.OpenedPopup.Clear();
                InputMapManager.Instance.ChangeActionMap(InputMapManager.Maps.Menu);

                OnMainMenuLoaded(true);

                IsLoading = false;
                OnFinishLoading();
                Log("Successfully loaded main menu");
            };
        }

        public void LoadOtherRunView()
        {
            if (!CanSwitchRunView())
            {
                return;
            }

            bool roadViewActive = IsRoadViewActive();
            // From any scene other than road, this targets road.
            TryLoadScene(roadViewActive ? this.townSceneIndex : this.roadSceneIndex);
        }

        public void LoadRoadView()
        {
            if (!CanSwitchRunView())
            {
                return;
            }

            TryLoadScene(this.roadSceneIndex);
        }

        public void LoadTownView()
        {
            if (!CanSwitchRunView())
            {
                return;
            }

            TryLoadScene(this.townSceneIndex);
        }

        public void LoadMetaUnlockView()
        {
            // Stops every DOTween tween, including ones on objects about to be destroyed.
            DOTween.KillAll();

            IsLoading = true;
            OnStartLoading();
            if (IsTownViewActive())
            {
                OnTownLoaded(false);
            }
            else if (IsRoadViewActive())
            {
                OnRoadLoaded(false);
            }
            else if (IsMainMenuActive())
            {
                OnMainMenuLoaded(false);
            }

            SceneManager.LoadSceneAsync(this.metaUnlockSceneIndex).completed += (asyncOp) =>
            {
                TryLoadScene(this.metaUnlockSceneIndex);

                IsLoading = false;
                OnFinishLoading();
            };
        }

        public void LoadCreditsView()
        {
            DOTween.KillAll();

            IsLoading = true;
            OnStartLoading();

            if (IsMainMenuActive())
            {
                OnMainMenuLoaded(false);
            }
            
            SceneManager.LoadSceneAsync(this.creditsSceneIndex).completed += (asyncOp) =>
            {
                TryLoadScene(this.creditsSceneIndex);

                IsLoading = false;
                OnFinishLoading();
            };
        }

        public void QuitApplication()
        {
            Log($"Leaving the game...");
            UnityEngine.Application.Quit();
        }

        /// <summary>
        /// A negative delay is clamped to 0. A delay of 0 starts the restart in this call;
        /// otherwise a coroutine waits first. IsLoading is set either way.
        /// </summary>
        public void StartRestartRun(RunSerializer.RunSerialized runSave = null, float delay = 0)
        {
            IsLoading = true;
            OnStartLoading();
            delay = Mathf.Max(delay, 0);
            if (delay == 0)
                RestartRun(runSave);
            else
                StartCoroutine(WaitBeforeRestartRun(runSave, delay));
        }

        protected override void Awake()
        {
            base.Awake();

            // When the base Manager Awake marks this instance invalid, none of the application
            // setup below runs.
            if (_IsValid == false)
            {
                return;
            }

            SaveManager.Instance.Init();
            EnumSubCategoryExtension.InitEnumSubcategories(new Type[] { typeof(ResourceProductionType) });
            if(SteamManager.Instance.IsSteamEnabled)
              Analytics.SendGameStartEvent();

            DebugManager.Instance.RegisterAssemblyCommands();
            TPLib.Log.CLoggerManager.Start(UnityEngine.Application.productName ?? "");

            applicationVersionWriter.Init();

            SettingsLinker.Instance.Init();
            AchievementManager.Instance.InitIfNeeded();

            // If loading the application save fails, meta unlocks, global achievements and run
            // settings start fresh.
            if (SaveManager.Instance.TryLoad(SaveManager.Instance.ApplicationSerializer) == false)
            {
                MetaUnlockManager.Instance.Init();
                AchievementManager.Instance.InitGlobalAchievements();
                RunSettingsManager.Instance.Init();
            }
            // When started directly in a non-menu scene, the other run scene is added (road from
            // town, town from anything else) and the run managers start without a save.
            if(IsMainMenuActive() == false)
            {
                SceneManager.LoadScene(IsTownViewActive() ? roadSceneIndex : townSceneIndex, LoadSceneMode.Additive);

                #region Init Managers

                TimeManager.Instance.Init();
                TownManager.Instance.Init();
                NeighbourhoodManager.Instance.Init();
                TutorialManager.Instance.Init();
                TrackedDataManager.Instance.Init();
                DemoManager.Instance.Init();

                AchievementManager.Instance.InitIfNeeded();

                #endregion Init Managers
            }
        }

        void DelayOnRunStarted()
        {
            StartCoroutine(WaitForOnRunStarted());
        }
        
        /// <summary>
        /// Sends every scene flag's current value, so listeners get a starting state even when no
        /// load happened.
        /// </summary>
        private void Start()
        {
            OnMainMenuLoaded(IsMainMenuActive());
            OnTownLoaded(IsTownViewActive());
            OnRoadLoaded(IsRoadViewActive());
            OnMetaUnlockLoaded(IsMetaUnlockViewActive());
            OnCreditsLoaded(IsCreditsViewActive());

            // The change-view input goes through LoadOtherRunView, so it obeys CanSwitchRunView.
            InputActionManager.Instance.OnChangeViewPerformed += LoadOtherRunView;
            if(IsMainMenuActive() == false) DelayOnRunStarted();
        }
        private IEnumerator WaitBeforeRestartRun(RunSerializer.RunSerialized runSave = null, float delay = 0)
        {
            yield return new WaitForSeconds(delay);
            RestartRun(runSave);
        }

        /// <summary>
        /// Two end-of-frame waits pass before the Game input map is set and OnFinishLoading then
        /// OnRunStarted fire.
        /// </summary>
        private IEnumerator WaitForOnRunStarted()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            InputMapManager.Instance.ChangeActionMap(InputMapManager.Maps.Game);
            IsLoading = false;
            OnFinishLoading();
            OnRunStarted();
        }
        private void RestartRun(RunSerializer.RunSerialized runSave = null)
        {
            OnRestart();
            if(IsMainMenuActive())  OnMainMenuLoaded(false);

            Log(runSave == null ? $"Restarting the game without any save..." : $"Restarting the game with an existing save...");
            // A single-mode load replaces every open scene, including the main menu, with town.
            SceneManager.LoadSceneAsync(this.townSceneIndex).completed += (asyncOp) =>
            {
                // Tweens still running after the load are stopped before the run scenes are set
                // up.
                DOTween.KillAll();
                // Road is added additively, but town stays active, which is why town reports true
                // and road reports false.
                SceneManager.LoadScene(roadSceneIndex, LoadSceneMode.Additive);
                Popup.Popup.OpenedPopup.Clear();

                OnTownLoaded(true);
                OnRoadLoaded(false);

                PortraitsOrganizer.ResetGrid();

                #region Init Managers
                // When error checking is off, exceptions propagate. Otherwise a failure shows a
                // popup, deletes the run file and returns: IsLoading stays true and OnRunStarted
                // does not fire until the popup leads back to the main menu.
                if (SaveManager.ErrorCheckDisabled)
                {
                    InitManagers(runSave);
                }
                else
                {
                    try
                    {
                        InitManagers(runSave);
                    }
                    catch (Exception e)
                    {
                        // true selects the init-error description instead of the loading-error
                        // one.
                        DisplayDeserializeFailedConfirmation(true);
                        LogError($"Failed to Init in RestartRun: {e}");
                        SaveManager.Instance.RunSerializer.DeleteRunFile();
                        return;
                    }
                }

                #endregion Init Managers

                #region Deserialize Run Saved

                if (runSave != null)
                {
                    if (SaveManager.ErrorCheckDisabled)
                    {
                        SaveManager.Instance.RunSerializer.Deserialize(runSave);
                    }
                    else
                    {
                        try
                        {
                            SaveManager.Instance.RunSerializer.Deserialize(runSave);
                        }
                        catch (Exception e)
                        {
                            DisplayDeserializeFailedConfirmation();
                            LogError($"Failed to SaveManager.RunSerializer.Deserialize: {e}");
                            SaveManager.Instance.RunSerializer.DeleteRunFile();
                            return;
                        }
                    }
                }
                else
                {
                    // A fresh run is saved right away without triggering the before-quit handling.
                    SaveManager.Instance.Save(SaveManager.Instance.RunSerializer, triggerOnBeforeQuit: false);
                }

                #endregion Deserialize Run Saved

                Log(runSave == null ? $"Run successfully started without any save." : $"Run successfully restarted with an existing save.");

                DelayOnRunStarted();
            };
        }

        /// <summary>
        /// Loads nothing. It only activates a scene that is already loaded and resends the town,
        /// road, meta-unlock and credits flags. It returns false when the target is already active.
        /// </summary>
        private bool TryLoadScene(int sceneBuildIndex)
        {
            TPSingleton<SceneLoader>.Instance.Log($"Try to load the Scene with build index {sceneBuildIndex}...");
            Scene sceneToLoad = SceneManager.GetSceneByBuildIndex(sceneBuildIndex);
            TPSingleton<SceneLoader>.Instance.Log($"Find Scene {sceneToLoad.name}, try to load...");

            if (sceneToLoad == LoadedScene)
            {
                TPSingleton<SceneLoader>.Instance.Log($"The Scene {sceneToLoad.name} you try to load is already loaded --> Aborted");

                return false;
            }

            SceneManager.SetActiveScene(sceneToLoad);

            TPSingleton<SceneLoader>.Instance.Log($"Scene {sceneToLoad.name} loaded successfully!");

            OnTownLoaded(IsTownViewActive());
            OnRoadLoaded(IsRoadViewActive());
            OnMetaUnlockLoaded(IsMetaUnlockViewActive());
            OnCreditsLoaded(IsCreditsViewActive());

            return true;
        }

        private void DisplayDeserializeFailedConfirmation(bool isInit = false)
        {
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.Open();
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.ResetPopup();
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.ChangeLocaKeys("Loading_ConfirmationPopup_LoadingError_Title", isInit ? "Loading_ConfirmationPopup_InitError_Description" : "Loading_ConfirmationPopup_LoadingError_Description", "Loading_ConfirmationPopup_BackToMenu");
            // With no cancel button, confirming is the only way out, and it leads to
            // GoBackToMainMenu.
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.ChangeSettings(new ConfirmationPopupSettings() { HasWarning = true, HasCancelButton = false });
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.OnConfirm += this.GoBackToMainMenu;
            TPSingleton<UIApplicationLinker>.Instance.ConfirmationPopup.Refresh();
        }
        /// <summary>
        /// With no save, each manager receives null through ?. and starts a fresh run. Managers are
        /// set up in the order listed.
        /// </summary>
        private void InitManagers(RunSerializer.RunSerialized runSave = null)
        {
            TimeManager.Instance.Init(runSave?.TimeManagerSerialized);
            TownManager.Instance.Init(runSave?.TownManagerSerialized);
            NeighbourhoodManager.Instance.Init(runSave?.NeighbourhoodManagerSerialized);
            TutorialManager.Instance.Init(runSave?.TutorialManagerSerialized);
            TrackedDataManager.Instance.Init(runSave?.TrackedDataManagerSerialized);
            DemoManager.Instance.Init(runSave?.DemoManagerSerialized);
            AchievementManager.Instance.InitRunAchievements(runSave?.RunAchievementsOwnerSerialized);
        }
        #endregion Methods
    }
}
