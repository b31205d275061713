/*
 * Stages the date outcome screen. Start initialises three sequences, hooks their completion
 * handlers and subscribes Display to the dating space's date-ended event, also setting
 * HasResultTransition. Display records in isMatchSuccess whether the date matched, and the later
 * handlers read that value; Show then resets every visual to its neutral state and starts all
 * three sequences. When the hands sequence completes, the success or failure canvas, group and
 * crystal-ball animator are revealed. When the result sequence completes, the panel is hidden
 * again and the dating space is told to resolve the date.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using Kingdom.Application.Generic.Sequence;
using TPLib.Log;
using DG.Tweening;
using UnityEngine.UI;
using TPLib.Localization.Fonts;

namespace Kingdom.Run.Couple.DatingPopup
{
    public class DatingPopupMatchResult : SerializedMonoBehaviour
    {
        [SerializeField] private float tweenHideNeutralCrystalBallDuration = 1;
        [SerializeField] private Canvas panelCanvas = default;
        [SerializeField] private CanvasGroup neutralCrystalBallCanvas = default;
        [SerializeField] private GraphicRaycaster panelRaycaster = default;
        [SerializeField] private GenericSequence displayNeutralCrystalBallSequence = default;
        [SerializeField] private GenericSequence displayNeutralHandsSequence = default;
        [SerializeField] private GenericSequence showResultSequence = default;
        [SerializeField] private Canvas matchSuccessCanvas = default;
        [SerializeField] private Canvas matchFailedCanvas = default;
        [SerializeField] private GameObject goHandsLighted = default;
        [SerializeField] private Animator animatorHandsLighted = default;
        [SerializeField] private Animator animatorCrystalBallMatch = default;
        [SerializeField] private Animator animatorCrystalBallFail = default;
        [SerializeField] private DatingPopupMatchGroup matchSuccessGroup = default;
        [SerializeField] private DatingPopupMatchGroup matchFailedGroup = default;
        [SerializeField] private SimpleFontLocalizedParent simpleFontLocalizedParent = default;

        /// <summary>
        /// Set by Display before the sequences play and read when the hands sequence finishes, so
        /// it selects which outcome visuals appear.
        /// </summary>
        private bool isMatchSuccess;

        /// <summary>
        /// True from Show until the result sequence completes.
        /// </summary>
        public bool IsShown { get; private set; }

        private void Display(bool isMatching)
        {
            isMatchSuccess = isMatching;

            Show();
        }

        /// <summary>
        /// DatingSpace is checked first because it may no longer exist during teardown; the
        /// sequence handlers are removed regardless.
        /// </summary>
        private void OnDestroy()
        {
            if (DatingSpace.Exist())
            {
                DatingSpace.Instance.OnDatedEnded -= Display;
            }

            displayNeutralHandsSequence.OnComplete -= DisplayNeutralCrystalBallSequenceComplete;
            showResultSequence.OnComplete -= DisplayResultSequenceComplete;
        }

        /// <summary>
        /// Runs on completion of displayNeutralHandsSequence, not of the crystal-ball sequence.
        /// Exactly one of the two outcome canvases is enabled, and only the matching group plays
        /// its title punch.
        /// </summary>
        private void DisplayNeutralCrystalBallSequenceComplete()
        {
            if (!DatingSpace.Exist())
                return;
            goHandsLighted.SetActive(true);
            animatorHandsLighted.enabled = true;
            matchSuccessCanvas.enabled = isMatchSuccess;
            matchFailedCanvas.enabled = !isMatchSuccess;
            (isMatchSuccess ? matchSuccessGroup : matchFailedGroup).Show();
            if (isMatchSuccess)
                animatorCrystalBallMatch.enabled = true;
            else
                animatorCrystalBallFail.enabled = true;
            // The neutral ball fades out as the outcome animator starts; Show puts its alpha back
            // to 1 for the next date.
            neutralCrystalBallCanvas.DOFade(0, tweenHideNeutralCrystalBallDuration);
        }

        private void DisplayResultSequenceComplete()
        {
            if (!DatingSpace.Exist())
                return;
            IsShown = false;
            panelCanvas.enabled = false;
            panelRaycaster.enabled = false;

            animatorCrystalBallMatch.enabled = false;
            animatorCrystalBallFail.enabled = false;
            animatorHandsLighted.enabled = false;

            matchSuccessGroup.Hide();
            matchFailedGroup.Hide();

            // Resolution is requested only after every visual here is switched off and the panel
            // is hidden.
            DatingSpace.Instance.ResolveDate();
        }

        private void Show()
        {
            IsShown = true;

            panelCanvas.enabled = true;
            panelRaycaster.enabled = true;

            // Outcome visuals stay off here; only the hands-sequence completion handler turns them
            // on, once isMatchSuccess is known.
            matchSuccessCanvas.enabled = false;
            matchFailedCanvas.enabled = false;

            animatorCrystalBallMatch.enabled = false;
            animatorCrystalBallFail.enabled = false;
            animatorHandsLighted.enabled = false;

            matchSuccessGroup.Hide();
            matchFailedGroup.Hide();

            goHandsLighted.SetActive(false);

            neutralCrystalBallCanvas.alpha = 1;

            showResultSequence.PlaySequence();
            displayNeutralCrystalBallSequence.PlaySequence();

            displayNeutralHandsSequence.PlaySequence();

            simpleFontLocalizedParent?.RefreshChildren();
        }

        private void Start()
        {
            displayNeutralCrystalBallSequence.Init();
            showResultSequence.Init();
            displayNeutralHandsSequence.Init();

            displayNeutralHandsSequence.OnComplete += DisplayNeutralCrystalBallSequenceComplete;
            showResultSequence.OnComplete += DisplayResultSequenceComplete;

            if (DatingSpace.Exist())
            {
                DatingSpace.Instance.OnDatedEnded += Display;
                DatingSpace.Instance.HasResultTransition = true;
            }
        }
    }
}
