/*
 * Maps function keys to debug actions and adds a console command that toggles a forced custom
 * backup language. Update checks the keys in a fixed else-if order and runs at most one action per
 * frame, so if two keys go down in the same frame only the first one in the chain fires. F1 to F6
 * fire the serialized event ids and pass whether Left Control is held. F9 restarts the run only
 * while Left Control is held.
 */
using Kingdom.Run.Building;
using Kingdom.Run.Villager;
using Kingdom.Run.TownEvent;
using Kingdom.Run.Villager.Trait;
using TPLib;
using TPLib.Debugging.Console;
using TPLib.Localization;
using System.Text;
using UnityEngine;
using TPLib.Log;
using Kingdom.Run.Resource;
using Kingdom.Application.Generic;
using Kingdom.Run;
using TPLib.Debugging;

namespace Kingdom.Application.Debug
{
    using Input = UnityEngine.Input;

    public class DebugInputs : MonoBehaviour
    {
        #region Debug methods

        /// <summary>
        /// Sets English as the language and flips the forced backup flag. It then relocalizes and
        /// reports the new state to both the log and the dev console.
        /// </summary>
        [DevConsoleCommand("LocalizationToggleComSetup")]
        private static void LocalizationToggleComSetup()
        {
            // BackupLanguage is replaced with the fixed name only when no custom backup language
            // is configured.
            if (string.IsNullOrEmpty(LocalizerSettings.Instance.CustomBackupLanguage))
                LocalizerSettings.Instance.BackupLanguage = "Solrotix_Com";
            Localizer.language = "English";
            LocalizerSettings.Instance.ForceCustomBackupLanguage = !LocalizerSettings.Instance.ForceCustomBackupLanguage;
            // This runs after the language and the flag have changed, so relocalized text reflects
            // both.
            Localizer.onLocalize();
            StringBuilder message = new StringBuilder();
            message.AppendLine("Language has changed =>  " + Localizer.language);
            message.AppendLine(LocalizerSettings.Instance.ForceCustomBackupLanguage ? "Forced Solrotix_Com as Backup Language !" : "Solrotix_Com isn't the Backup Language anymore, "+ LocalizerSettings.Instance.BackupLanguage + " is the Backup Language.");
            TPDebug.Log(message);
            TPSingleton<DebugManager>.Instance.LogDevConsole(message);
        }

        #endregion
        #region Fields & Properties

        /// <summary>
        /// Event ids fired by F1 to F6, in that order, and set in the inspector.
        /// </summary>
        [SerializeField] private string eventToTrigger1 = default;
        [SerializeField] private string eventToTrigger2 = default;
        [SerializeField] private string eventToTrigger3 = default;
        [SerializeField] private string eventToTrigger4 = default;
        [SerializeField] private string eventToTrigger5 = default;
        [SerializeField] private string eventToTrigger6 = default;
        [SerializeField] private GameObject[] hudObjects = default;
        #endregion
        #region Methods

        void ToggleVillagerBarAutoHideForVillagerPopup() => TPSingleton<UILinker>.Instance.VillagerFilterBar.ToggleVillagerBarAutoHideForVillagerPopup();

        void Update()
        {
            // Outside debug mode no key is read, so none of the actions below can run.
            if(TPLib.Debugging.DebugManager.DebugMode)
            {
                if (Input.GetKeyDown(KeyCode.F7))
                    ResourcesOwner.DBG_ResourceReplenishEverything(10000);

                else if (Input.GetKeyDown(KeyCode.F8))
                    BuildingOwner.DBG_BuildingUnlockNext(true);

                else if (Input.GetKeyDown(KeyCode.F9) && Input.GetKey(KeyCode.LeftControl))
                    TPSingleton<SceneLoader>.Instance.StartRestartRun();

                else if (Input.GetKeyDown(KeyCode.F1) && eventToTrigger1 != null)
                    RegularEventDrawer.DBG_EventTriggerRegular(eventToTrigger1, Input.GetKey(KeyCode.LeftControl));

                else if (Input.GetKeyDown(KeyCode.F2) && eventToTrigger2 != null)
                    RegularEventDrawer.DBG_EventTriggerRegular(eventToTrigger2, Input.GetKey(KeyCode.LeftControl));

                else if (Input.GetKeyDown(KeyCode.F3) && eventToTrigger3 != null)
                    RegularEventDrawer.DBG_EventTriggerRegular(eventToTrigger3, Input.GetKey(KeyCode.LeftControl));

                else if (Input.GetKeyDown(KeyCode.F4) && eventToTrigger4 != null)
                    RegularEventDrawer.DBG_EventTriggerRegular(eventToTrigger4, Input.GetKey(KeyCode.LeftControl));

                else if (Input.GetKeyDown(KeyCode.F5) && eventToTrigger5 != null)
                    RegularEventDrawer.DBG_EventTriggerRegular(eventToTrigger5, Input.GetKey(KeyCode.LeftControl));

                else if (Input.GetKeyDown(KeyCode.F6) && eventToTrigger6 != null)
                    RegularEventDrawer.DBG_EventTriggerRegular(eventToTrigger6, Input.GetKey(KeyCode.LeftControl));

                else if (Input.GetKeyDown(KeyCode.F10))
                    RunUIDisplayer.DBG_UIShowHide();

                else if (Input.GetKeyDown(KeyCode.F11))
                    LocalizationToggleComSetup();

                else if (Input.GetKeyDown(KeyCode.F12))
                    ToggleVillagerBarAutoHideForVillagerPopup();
            }
        }

        #endregion
    }
}
