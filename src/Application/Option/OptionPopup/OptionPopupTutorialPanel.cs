/*
 * Toggle for the tutorial confirmation setting; refreshing it and changing it do nothing when no
 * TutorialManager exists.
 */
using TPLib;
using UnityEngine;
using UnityEngine.UI;
using Kingdom.Run.Tutorial;

namespace Kingdom.Application.Option.OptionPopup
{ 
    public class OptionPopupTutorialPanel : MonoBehaviour
    {
        [SerializeField] Toggle showEnableTutorialConfirmationToggle;

        public void Refresh()
        {
            if(!TPSingleton<TutorialManager>.Exist())
            {
                return;
            }

            // Set without notify, so a refresh does not call OnToggleValueChanged and write the
            // value back.
            showEnableTutorialConfirmationToggle.SetIsOnWithoutNotify(TPSingleton<TutorialManager>.Instance.TutorialSettings.ShowEnableTutorialConfirmation);
        }

        public void OnToggleValueChanged(bool isToggled)
        {
            if (!TPSingleton<TutorialManager>.Exist())
            {
                return;
            }

            // Writes the player's choice into the manager's tutorial settings.
            TPSingleton<TutorialManager>.Instance.TutorialSettings.ChangeShowEnableTutorialConfirmation(isToggled);
        }
    }
}
