/*
 * Slides the town journal toggle button between a folded and an unfolded anchored position. It
 * folds when the dating popup opens and unfolds when the popup starts closing. A static Instance
 * lets a dev console command flip it by hand.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tween;

using DG.Tweening;

using Sirenix.OdinInspector;

using TPLib;
using TPLib.Debugging.Console;

using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Town.TownJournal.TownJournalHUD
{
    public class TownJournalHUDToggleFoldButton : SerializedMonoBehaviour
    {
        [SerializeField] RectTransform buttonRectTransform;
        [SerializeField] TweenMoveToSettings foldedSettings;
        [SerializeField] TweenMoveToSettings unfoldedSettings;

        Tween foldTween;

        /// <summary>
        /// Starts false, so the button begins in the unfolded state.
        /// </summary>
        public bool IsFolded { get; private set; }
        /// <summary>
        /// Holds the last instance to run Start; only the dev console command reads it.
        /// </summary>
        static TownJournalHUDToggleFoldButton Instance { get; set; }

        #region API

        public void Fold()
        {
            // Fold and Unfold return early when already in place, so a repeated popup event never
            // flips the state back.
            if (IsFolded)
                return;

            ChangeButtonFolded();
        }

        public void Unfold()
        {
            if (!IsFolded)
                return;

            ChangeButtonFolded();
        }
        
        #endregion

        #region Methods

        private void ChangeButtonFolded(bool useTween = true)
        {
            // The state flips first, so the settings chosen below are the ones for the new state.
            IsFolded = !IsFolded;

            // The running tween is stopped so a rapid second flip does not race the first.
            foldTween?.Kill();

            if (useTween)
            {
                var tweenSettings = IsFolded ? foldedSettings : unfoldedSettings;
                
                // The tween moves anchoredPosition to the reference rect's anchoredPosition, while
                // the instant branch copies only the world Y of the reference.
                foldTween = buttonRectTransform.DOAnchorPos(tweenSettings.DestinationRectTransform.anchoredPosition, tweenSettings.TweenDuration)
                    .SetEase(tweenSettings.TweenEasing);
            }
            else
            {
                buttonRectTransform.position = new(
                    buttonRectTransform.position.x,
                    (IsFolded ? foldedSettings : unfoldedSettings).DestinationRectTransform.position.y,
                    buttonRectTransform.position.z);
            }
        }

        #endregion

        #region Mono

        private void OnDestroy() 
        {
            // The singleton is checked first, so teardown after UILinker is gone skips the
            // unsubscribe.
            if(TPSingleton<UILinker>.Exist())
            {
                TPSingleton<UILinker>.Instance.DatingPopup.OnPopupOpened -= Fold;
                TPSingleton<UILinker>.Instance.DatingPopup.OnPopupStartClosing -= Unfold;
            }
        }

        private void Start()
        {
            Instance = this;
            // IsFolded is still false here, so this returns at once and the button keeps the
            // position it was laid out with.
            UnfoldInstantly();


            // These subscriptions match the ones removed in OnDestroy.
            TPSingleton<UILinker>.Instance.DatingPopup.OnPopupOpened += Fold;
            TPSingleton<UILinker>.Instance.DatingPopup.OnPopupStartClosing += Unfold;
        }

        private void UnfoldInstantly()
        {
            if(!IsFolded)
                return;

            ChangeButtonFolded(useTween: false);
        }

        #endregion

        [DevConsoleCommand("TownJournalToggleFoldButton")]
        public static void DBG_TownJournalToggleFoldButton()
        {
            if (Instance != null)
            {
                // Flips the state without the Fold and Unfold guards, whatever the popup's state.
                Instance.ChangeButtonFolded();
            }
        }
    }
}
