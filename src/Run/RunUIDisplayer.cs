/*
 * Keeps the run UI object active only when the main menu is not active and a static debug flag has
 * not hidden it. A cheat console command flips the flag and broadcasts it through a static event
 * to every instance. Each instance also follows main-menu load notifications. isShown caches the
 * state, so SetActive runs only on a change.
 */
using UnityEngine;
using System;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using Kingdom.Application.Generic;

namespace Kingdom.Run
{
    public class RunUIDisplayer : MonoBehaviour
    {
        /// <summary>
        /// Static, so one toggle hides the run UI for every displayer.
        /// </summary>
        public static bool DebugIsRunUIHidden { get; private set; }
        public static event Action OnRunUIIsHiddenChanged = delegate { };

        [SerializeField] private GameObject runUIGameObject;

        private bool isShown;

        // ---------- Dev Console Command ----------
        [DevConsoleCommandAttribute("UIShowHide", Options = DevConsoleCommandOptions.Cheat)]
        public static void DBG_UIShowHide()
        {
            DebugIsRunUIHidden = !DebugIsRunUIHidden;
            OnRunUIIsHiddenChanged.Invoke();
        }
        // -----------------------------------------

        protected virtual void Awake()
        {
            isShown = runUIGameObject.activeSelf;
            OnRunUIIsHiddenChanged += CheckDisplay;


            CheckDisplay();
            TPSingleton<SceneLoader>.Instance.OnMainMenuLoaded += DisplayOnOtherSceneLoaded;
        }

        /// <summary>
        /// The event reports whether the main menu is shown, so the run UI takes the opposite
        /// state.
        /// </summary>
        protected virtual void DisplayOnOtherSceneLoaded(bool sceneShown)
        {
            // Check Run Scene shown instead
            Display(!sceneShown);
        }
        protected virtual void DisplayOnRunSceneLoaded(bool sceneShown)
        {
            Display(sceneShown);
        }
        protected virtual void Display(bool show)
        {
            if (isShown == show)
                return;

            runUIGameObject?.SetActive(show);

            isShown = show;
        }
        protected virtual void CheckDisplay()
        {
            Display(!TPSingleton<SceneLoader>.Instance.IsMainMenuActive() && !DebugIsRunUIHidden);
        }
        // -----------------------------
        protected virtual void OnDestroy()
        {
            if (TPSingleton<SceneLoader>.Exist())
            {
                TPSingleton<SceneLoader>.Instance.OnMainMenuLoaded -= DisplayOnOtherSceneLoaded;
            }

            // The static event outlives this object, so the handler is removed here to keep
            // destroyed instances from being called.
            OnRunUIIsHiddenChanged -= CheckDisplay;
        }
    }
}
