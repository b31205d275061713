/*
 * Shows a pause overlay whenever time is paused and recolors its stripe images depending on
 * whether a tutorial sequence is active. It follows the pause state through OnPauseChanged and the
 * tutorial state through OnActiveSequencesChanged. It subscribes to both in Start and unsubscribes
 * in OnDestroy. The stripes start in the default color.
 */
using Kingdom.Run.Tutorial;
using TPLib;
using UnityEngine;
using UnityEngine.UI;


#pragma warning disable 0414
#pragma warning disable 0169

namespace Kingdom.Run.Timing.HUD
{
	public class PausePanelDisplay : MonoBehaviour
    {
        [SerializeField]
        private GameObject pauseDisplay;
        [SerializeField]
        private Image[] stripes;

        [SerializeField]
        private Color defaultColor;
        [SerializeField]
        private Color tutorialColor;

        private void RefreshStripesColor()
        {
            // Any active tutorial sequence switches the stripes to the tutorial color.
            if (TutorialManager.Instance.TutorialSequencesOwner.ActiveSequencesNb > 0)
            {
                SetTutorialStripesColor();
            }
            else
            {
                SetDefaultStripesColor();
            }
        }
        private void RefreshPauseDisplay()
        {
            pauseDisplay.SetActive(TimeManager.Instance.AvailableSpeedsList.IsPaused);
        }

        private void OnDestroy()
        {
            if (TimeManager.Exist())
            {
                TimeManager.Instance.AvailableSpeedsList.OnPauseChanged -= RefreshPauseDisplay;
            }

            // TutorialManager or its sequence owner may be missing, so both are checked before
            // unhooking, mirroring the checks in Start.
            if (TutorialManager.Exist() == true && TutorialManager.Instance.TutorialSequencesOwner != null)
            {
                TutorialManager.Instance.TutorialSequencesOwner.OnActiveSequencesChanged -= RefreshStripesColor;
            }
        }

        private void SetDefaultStripesColor()
        {
            // Only the first stripe is checked. If it already has the target color, the whole loop
            // is skipped, which relies on all stripes sharing one color.
            if (stripes == null || stripes.Length == 0 || stripes[0].color == defaultColor)
            {
                return;
            }
            for (int i = 0; i < stripes.Length; i++)
            {
                stripes[i].color = defaultColor;
            }
        }

        private void SetTutorialStripesColor()
        {
            if (stripes == null || stripes.Length == 0 || stripes[0].color == tutorialColor)
            {
                return;
            }
            for (int i = 0; i < stripes.Length; i++)
            {
                stripes[i].color = tutorialColor;
            }
        }

        private void Start()
        {
            TimeManager.Instance.AvailableSpeedsList.OnPauseChanged += RefreshPauseDisplay;

            if (TutorialManager.Exist() == true && TutorialManager.Instance.TutorialSequencesOwner != null)
            {
                TutorialManager.Instance.TutorialSequencesOwner.OnActiveSequencesChanged += RefreshStripesColor;
            }

            // Pause events only fire on a change, so the current state is applied once here.
            SetDefaultStripesColor();
            RefreshPauseDisplay();
        }
    }
}
