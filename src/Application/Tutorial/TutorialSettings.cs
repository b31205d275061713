/*
 * Asset holding two flags: whether the tutorial is enabled and whether the confirmation for
 * enabling it is shown, with inspector defaults for both. Init applies the defaults, the Change
 * methods set the values directly, and Deserialize restores them from the options save. Serialize
 * writes them back out. Static developer console commands read and set the flags on the instance
 * held by the TutorialManager singleton.
 */
using Framework;
using Framework.Save;
using Kingdom.Run.Tutorial;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Application.Tutorial
{
    [CreateAssetMenu(fileName = "Tutorial Settings", menuName = "Kingdom/Tutorial/Tutorial Settings")]
    public class TutorialSettings : SerializedScriptableObject, ISerializable
    {
        [SerializeField]
        private bool isEnabledByDefault = true;
        [SerializeField]
        private bool showEnableTutorialConfirmationByDefault = true;

        /// <summary>
        /// The inspector defaults reach these properties only through Init.
        /// </summary>
        public bool IsTutorialEnabled { get; protected set; }
        public bool ShowEnableTutorialConfirmation { get; protected set; }

        public void ChangeTutorialEnabled(bool newEnabled)
        {
            IsTutorialEnabled = newEnabled;
        }

        public void ChangeShowEnableTutorialConfirmation(bool newShowConfirmation)
        {
            ShowEnableTutorialConfirmation = newShowConfirmation;
        }

        /// <summary>
        /// Only a null argument applies the defaults. Non-null data leaves the current values
        /// untouched; loaded values come in through Deserialize instead.
        /// </summary>
        public void Init(ISerializedData serializedData = null)
        {
            if (serializedData == null)
            {
                IsTutorialEnabled = isEnabledByDefault;
                ShowEnableTutorialConfirmation = showEnableTutorialConfirmationByDefault;
            }
        }

        /// <summary>
        /// The console commands are static, so they reach the live settings through the
        /// TutorialManager singleton rather than through this asset.
        /// </summary>
        [DevConsoleCommand("TutorialGetIsEnabled")]
        public static void DBG_TutorialGetIsEnabled()
        {
            TPSingleton<DebugManager>.Instance.LogDevConsole($"Is tutorial enabled: {TPSingleton<TutorialManager>.Instance.TutorialSettings.IsTutorialEnabled}");
        }

        [DevConsoleCommand("TutorialGetShowEnableConfirmation")]
        public static void DBG_TutorialGetShowEnableConfirmation()
        {
            TPSingleton<DebugManager>.Instance.LogDevConsole($"Show enable tutorial confirmation popup: {TPSingleton<TutorialManager>.Instance.TutorialSettings.ShowEnableTutorialConfirmation}");
        }

        [DevConsoleCommand("TutorialSetIsEnabled")]
        public static void DBG_TutorialSetIsEnabled(bool isEnabled)
        {
            TPSingleton<TutorialManager>.Instance.TutorialSettings.ChangeTutorialEnabled(isEnabled);
        }

        [DevConsoleCommand("TutorialSetShowEnableConfirmation")]
        public static void DBG_TutorialSetShowEnableConfirmation(bool mustShowConfirmation)
        {
            TPSingleton<TutorialManager>.Instance.TutorialSettings.ChangeShowEnableTutorialConfirmation(mustShowConfirmation);
        }

        public void Deserialize(ISerializedData serializedData)
        {
            TutorialSettingsSerialized tutorialSettingsSerialized = serializedData as TutorialSettingsSerialized;

            // A missing or wrongly typed record falls back to the defaults through Init, so an
            // options file written without tutorial data still yields defined values.
            if (tutorialSettingsSerialized != null)
            {
                IsTutorialEnabled = tutorialSettingsSerialized.IsEnabled;
                ShowEnableTutorialConfirmation = tutorialSettingsSerialized.ShowEnableTutorialConfirmation;
            }
            else
            {
                Init();
            }
        }

        public ISerializedData Serialize()
        {
            TutorialSettingsSerialized tutorialSettingsSerialized = new TutorialSettingsSerialized()
            {
                IsEnabled = IsTutorialEnabled,
                ShowEnableTutorialConfirmation = ShowEnableTutorialConfirmation
            };
            return tutorialSettingsSerialized;
        }

        /// <summary>
        /// JSON keys come from these property names, so renaming one leaves that value unread from
        /// older options files.
        /// </summary>
        public class TutorialSettingsSerialized : Framework.Save.ISerializedData
        {
            public bool IsEnabled { get; set; }
            public bool ShowEnableTutorialConfirmation { get; set; }
        }
    }
}
