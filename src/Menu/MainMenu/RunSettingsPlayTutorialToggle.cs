/*
 * Mirrors the tutorial manager's enabled flag in a UI toggle and writes player changes back to it;
 * both directions do nothing when no tutorial manager exists.
 */
using UnityEngine;
using UnityEngine.UI;
using TPLib;
using Kingdom.Run.Tutorial;

namespace Kingdom.Menu.MainMenu
{
    public class RunSettingsPlayTutorialToggle : MonoBehaviour
    {
        [SerializeField] private Toggle playTutorialToggle;

        // -------------------------
        public void Refresh()
        {
            if (!TPSingleton<TutorialManager>.Exist())
            {
                return;
            }

            // Setting without notify keeps this push from firing OnToggleValueChanged and writing
            // the same value straight back.
            playTutorialToggle.SetIsOnWithoutNotify(TPSingleton<TutorialManager>.Instance.TutorialSettings.IsTutorialEnabled);
        }

        // Called by Toggle Unity's Event
        public void OnToggleValueChanged(bool isToggled)
        {
            if (!TPSingleton<TutorialManager>.Exist())
            {
                return;
            }

            TPSingleton<TutorialManager>.Instance.TutorialSettings.ChangeTutorialEnabled(isToggled);
        }
    }
}
