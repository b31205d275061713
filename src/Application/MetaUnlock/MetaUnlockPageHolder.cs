/*
 * Switches between gallery pages, keeping one page active and a "current/total" label. NextPage
 * and PreviousPage slide the current page off screen. Their callbacks move the index with
 * wrap-around, activate and refresh the new page through DispayPage, place it off the opposite
 * edge and slide it to the centre. The tweenMovement field blocks further page turns until
 * TweenFinished clears it. IsTweening exposes the same state so tiles can ignore clicks and hover
 * during a slide.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using TPLib;
using Kingdom.Application.Generic;

namespace Kingdom.Application.MetaUnlock
{
    public class MetaUnlockPageHolder : MonoBehaviour
    {
        [SerializeField] private MetaUnlockPage[] arrayPages;
        [SerializeField] private TextMeshProUGUI labelPagePosition;

        /// <summary>
        /// Index into arrayPages. It wraps in both directions, so it stays in range while
        /// arrayPages is non-empty.
        /// </summary>
        private int currentPageIndex;
        private Tween tweenMovement;

        public MetaUnlockPage[] ArrayPages => arrayPages;
        public int CurrentPageIndex => currentPageIndex;

        /// <summary>
        /// Other components read this to reach the tiles of the visible page.
        /// </summary>
        public MetaUnlockPage CurrentPage => arrayPages[currentPageIndex];

        /// <summary>
        /// Every page is deactivated before the requested one is activated, so only one page is
        /// shown. The page argument is used as given, so it must lie between 0 and Length - 1.
        /// </summary>
        public void DispayPage(int page)
        {
            for (int i = 0; i < arrayPages.Length; i++)
            {
                arrayPages[i].gameObject.SetActive(false);
            }

            currentPageIndex = page;
            arrayPages[currentPageIndex].gameObject.SetActive(true);
            arrayPages[currentPageIndex].Refresh();

            // The label shows a 1-based position: index 0 of 3 pages reads "1/3".
            labelPagePosition.text = "" + (currentPageIndex + 1).ToString() + "/" + arrayPages.Length.ToString();
        }

        public void NextPage()
        {
            if (tweenMovement != null)
            {
                return;
            }

            // The page slides to -Screen.width / 2 (-960 for a width of 1920) before the callback
            // swaps pages.
            tweenMovement = arrayPages[currentPageIndex].transform.DOMoveX(-Screen.width / 2, SettingsLinker.Instance.MetaUnlockSettings.TweenPortraitMovementSpeed).SetEase(Ease.OutQuad).OnComplete(NextPageCallback);
        }

        public void NextPageCallback()
        {
                // The index wraps forward: with 3 pages, index 2 becomes 0.
                currentPageIndex = (currentPageIndex + 1) % arrayPages.Length;
                DispayPage(currentPageIndex);
                // DispayPage has already activated the new page. It is placed at 1.5 widths (2880
                // for a width of 1920), so it enters from the right and stops at width / 2.
                arrayPages[currentPageIndex].transform.position = new Vector3(Screen.width * 1.5f, arrayPages[currentPageIndex].transform.position.y, arrayPages[currentPageIndex].transform.position.z);
                tweenMovement = arrayPages[currentPageIndex].transform.DOMoveX(Screen.width / 2, SettingsLinker.Instance.MetaUnlockSettings.TweenPortraitMovementSpeed).SetEase(Ease.InQuad).OnComplete(TweenFinished);
        }

        public void PreviousPage()
        {
            if (tweenMovement != null)
            {
                return;
            }

            // This mirrors NextPage: the page leaves to the right, and the replacement enters from
            // the left.
            tweenMovement = arrayPages[currentPageIndex].transform.DOMoveX(Screen.width * 1.5f, SettingsLinker.Instance.MetaUnlockSettings.TweenPortraitMovementSpeed).SetEase(Ease.OutQuad).OnComplete(PreviousPageCallback);
        }

        public void PreviousPageCallback()
        {
                currentPageIndex--;
                if (currentPageIndex < 0)
                {
                    // The index wraps backward: index 0 goes to the last page.
                    currentPageIndex = arrayPages.Length - 1;
                }
                DispayPage(currentPageIndex);
                arrayPages[currentPageIndex].transform.position = new Vector3(-Screen.width / 2, arrayPages[currentPageIndex].transform.position.y, arrayPages[currentPageIndex].transform.position.z);
                tweenMovement = arrayPages[currentPageIndex].transform.DOMoveX(Screen.width / 2, SettingsLinker.Instance.MetaUnlockSettings.TweenPortraitMovementSpeed).SetEase(Ease.InQuad).OnComplete(TweenFinished);
        }

        public void TweenFinished()
        {
            tweenMovement = null;
        }

        public bool IsTweening()
        {
            return tweenMovement != null;
        }

        /// <summary>
        /// Redraws the current page without moving it, so every tile re-reads its status, for
        /// example after a purchase has changed the money balance.
        /// </summary>
        public void RefreshPage()
        {
            DispayPage(currentPageIndex);
        }
    }
}
