/*
 * Shows an overlay image while at least one active tutorial box has an entry that can be completed
 * on click, and hides it otherwise. It starts hidden in Awake and re-evaluates on each
 * OnTutorialBoxDisplayChanged from the displayer after Start subscribes. It toggles the image only
 * when the wanted state differs from its own.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Tutorial.Display
{
    public class TutorialBoxesOverlay : SerializedMonoBehaviour
    {
        #region Private & Protected Fields

        [SerializeField]
        private TutorialBoxDisplayer tutorialBoxesDisplayer = default;
        [SerializeField]
        private Image overlayImg;

        /// <summary>
        /// Mirrors whether overlayImg is active, so CheckOnTutorialBoxDisplayChanged can skip
        /// redundant Show and Hide calls.
        /// </summary>
        private bool overlayDisplayed;

        #endregion Private & Protected Fields

        #region Public Methods

        public void Hide()
        {
            overlayDisplayed = false;
            overlayImg.gameObject.SetActive(false);
        }

        public void Show()
        {
            overlayDisplayed = true;
            overlayImg.gameObject.SetActive(true);
        }

        #endregion Public Methods

        #region Protected Methods

        protected void CheckOnTutorialBoxDisplayChanged()
        {
            bool mustOverlayBeDisplayed = false;
            foreach (KeyValuePair<string, List<TutorialBox>> kvp in tutorialBoxesDisplayer.ActiveTutorialBoxes)
            {
                if (kvp.Value.Count > 0)
                {
                    List<TutorialBox> activeBoxes = kvp.Value;
                    for (int i = 0; i < activeBoxes.Count; i++)
                    {
                        // Boxes without a linked entry never turn the overlay on.
                        if (activeBoxes[i].LinkedEntry != null && activeBoxes[i].LinkedEntry.TutorialBoxSettings.CanCompleteEntryOnClick)
                        {
                            mustOverlayBeDisplayed = true;
                            // The break only leaves the inner loop; the outer loop still visits
                            // the other keys, but the result is already true.
                            break;
                        }
                    }
                }
            }

            if (overlayDisplayed != mustOverlayBeDisplayed)
            {
                if (mustOverlayBeDisplayed)
                    Show();
                else
                    Hide();
            }
        }

        #endregion Protected Methods

        #region Unity callbacks

        private void Awake()
        {
            Hide();
        }

        private void OnDestroy()
        {
            if (tutorialBoxesDisplayer != null)
                tutorialBoxesDisplayer.OnTutorialBoxDisplayChanged -= CheckOnTutorialBoxDisplayChanged;
        }

        private void Start()
        {
            if (tutorialBoxesDisplayer != null)
                tutorialBoxesDisplayer.OnTutorialBoxDisplayChanged += CheckOnTutorialBoxDisplayChanged;
        }

        #endregion Unity callbacks
    }
}
