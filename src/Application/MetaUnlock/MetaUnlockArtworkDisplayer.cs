/*
 * Shows one unlocked artwork at full size and flips to the next or previous unlocked artwork of
 * the current page with a two-part slide. NextArtwork and PreviousArtwork move the image off
 * screen. Their callbacks then call NavigateArtwork, which closes this displayer and clicks the
 * target tile so MetaUnlockView reopens it with the new sprite and id, and slide the image back in
 * from the opposite side. The tweenMovement field acts as a lock: a new slide starts only after
 * TweenFinished clears it.
 */
using DG.Tweening;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.UI;
using Kingdom.Application.Generic;
using TMPro;

namespace Kingdom.Application.MetaUnlock
{
    public class MetaUnlockArtworkDisplayer : MonoBehaviour
    {
        [SerializeField] private Transform transImage;
        [SerializeField] private GameObject holderArrows;
        [SerializeField] private Image artworkDisplayer;
        [SerializeField] private TextMeshProUGUI textName;

        /// <summary>
        /// Id of the artwork on show; NavigateArtwork uses it to find the starting slot in the
        /// current page.
        /// </summary>
        private string id;
        private Tween tweenMovement;

        public void DisplayArtwork(Sprite sprite, string text, string id)
        {
            artworkDisplayer.sprite = sprite;
            textName.text = Localizer.Get(text);
            this.id = id;
            // The arrows are hidden when the current page has one unlocked artwork or none,
            // because navigating could only land on the same artwork.
            holderArrows.SetActive(MetaUnlockView.Instance.PageHolder.CurrentPage.GetCountUnlocked() > 1);
            gameObject.SetActive(true);
        }

        public void QuitArtwork()
        {
            if (tweenMovement != null)
            {
                // Kill(true) completes the running slide before the displayer is hidden.
                tweenMovement.Kill(true);
                tweenMovement = null;
            }
            MetaUnlockView.Instance.QuitArtwork();
            gameObject.SetActive(false);
        }

        public void NextArtwork()
        {
            if (tweenMovement != null)
            {
                return;
            }

            // The image slides left to -Screen.width / 2, for example -960 for a width of 1920,
            // before the callback swaps the artwork.
            tweenMovement = transImage.DOMoveX(-Screen.width / 2, SettingsLinker.Instance.MetaUnlockSettings.TweenPortraitMovementSpeed).SetEase(Ease.OutQuad).OnComplete(NextArtworkCallback);
        }

        public void NextArtworkCallback()
        {
            NavigateArtwork(true);
            // By this point NavigateArtwork has reopened the displayer with the next artwork. The
            // image jumps to 1.5 widths (2880 for a width of 1920) and slides back to width / 2,
            // so it enters from the right.
            transImage.position = new Vector3(Screen.width * 1.5f, transImage.position.y, transImage.position.z);
            tweenMovement = transImage.DOMoveX(Screen.width / 2, SettingsLinker.Instance.MetaUnlockSettings.TweenPortraitMovementSpeed).SetEase(Ease.InQuad).OnComplete(TweenFinished);
        }

        public void PreviousArtwork()
        {
            if (tweenMovement != null)
            {
                return;
            }

            // This mirrors NextArtwork: the image leaves to the right, and the replacement enters
            // from the left.
            tweenMovement = transImage.DOMoveX(Screen.width * 1.5f, SettingsLinker.Instance.MetaUnlockSettings.TweenPortraitMovementSpeed).SetEase(Ease.OutQuad).OnComplete(PreviousArtworkCallback);
        }

        public void PreviousArtworkCallback()
        {
            NavigateArtwork(false);
            transImage.position = new Vector3(-Screen.width / 2, transImage.position.y, transImage.position.z);
            tweenMovement = transImage.DOMoveX(Screen.width / 2, SettingsLinker.Instance.MetaUnlockSettings.TweenPortraitMovementSpeed).SetEase(Ease.InQuad).OnComplete(TweenFinished);
        }

        public void TweenFinished()
        {
            // Clearing the field is what lets the next NextArtwork or PreviousArtwork call start.
            tweenMovement = null;
        }

        /// <summary>
        /// Searches the current page's tiles cyclically from the shown artwork's slot for the
        /// nearest one whose id MetaUnlock reports as unlocked, then hands over to that tile's
        /// Click. The loop runs Length times, so the last candidate is the starting slot itself. If
        /// nothing else is unlocked, the same artwork is reopened; if no tile is unlocked, nothing
        /// happens.
        /// </summary>
        public void NavigateArtwork(bool next)
        {
            int currentIndex = MetaUnlockView.Instance.PageHolder.CurrentPage.GetUnlockIndexInArray(id);
            int index;

            if (next)
            {
                for (int i = 1; i < MetaUnlockView.Instance.PageHolder.CurrentPage.ArrayUnlocks.Length + 1; i++)
                {
                    // The index wraps forward: with 5 tiles and current index 3, i = 1 gives 4 and
                    // i = 2 gives 0.
                    index = (currentIndex + i) % MetaUnlockView.Instance.PageHolder.CurrentPage.ArrayUnlocks.Length;

                    if (MetaUnlock.Instance.GetUnlockedMetaStatus(MetaUnlockView.Instance.PageHolder.CurrentPage.ArrayUnlocks[index].Id))
                    {
                        // Closing first restores the view's UI. Click on an unlocked tile then
                        // reopens the displayer through MetaUnlockView.DisplayArtwork with the
                        // target's sprite, name and id.
                        QuitArtwork();
                        MetaUnlockView.Instance.PageHolder.CurrentPage.ArrayUnlocks[index].Click();
                        return;
                    }
                }
            }
            else
            {
                for (int i = 1; i < MetaUnlockView.Instance.PageHolder.CurrentPage.ArrayUnlocks.Length + 1; i++)
                {
                    index = currentIndex - i;
                    if(index < 0)
                    {
                        // The index wraps backward: with 5 tiles and current index 0, i = 1 gives
                        // -1, which becomes 4.
                        index += MetaUnlockView.Instance.PageHolder.CurrentPage.ArrayUnlocks.Length;
                    }

                    if (MetaUnlock.Instance.GetUnlockedMetaStatus(MetaUnlockView.Instance.PageHolder.CurrentPage.ArrayUnlocks[index].Id))
                    {
                        QuitArtwork();
                        MetaUnlockView.Instance.PageHolder.CurrentPage.ArrayUnlocks[index].Click();
                        return;
                    }
                }
            }
        }
    }
}
