/*
 * Drives one artwork tile in the meta-unlock gallery. Refresh reads the unlock status and meta
 * money from MetaUnlock.Instance, then picks one of three frames and a text colour. Click either
 * buys a locked tile or opens the full-size view through MetaUnlockView. A purchase spends the
 * cost, records the id and saves, then refreshes this tile, the view's labels and the whole page,
 * so the other tiles re-check affordability against the lower balance. Hover handlers scale the
 * tile with one tracked tween, and both Click and OnPointerEnter ignore input while the page
 * holder is sliding pages.
 */
using DG.Tweening;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Kingdom.Application.Generic;
using Kingdom.Application.Save;
using TMPro;

namespace Kingdom.Application.MetaUnlock
{
    public class MetaUnlockArtworkDisplay : MonoBehaviour
    {
        [SerializeField] private MetaUnlockArtwork artworkInfo;
        [SerializeField] private Image image;
        [SerializeField] private GameObject goBox;
        [SerializeField] private Mask mask;
        [SerializeField] private GameObject filter;
        [SerializeField] private GameObject goCadreUnpayable;
        [SerializeField] private GameObject goCadrePayable;
        [SerializeField] private GameObject goCadreUnlocked;
        [SerializeField] private TextMeshProUGUI labelTitle;
        [SerializeField] private TextMeshProUGUI labelCost;
        [SerializeField] private Material materialLockedArtwork;

        /// <summary>
        /// Current hover tween. It is killed before a new one starts, so two scale tweens never run
        /// on the transform at once.
        /// </summary>
        private Tween tweenScale;
        /// <summary>
        /// Cached by Refresh. Click, the hover handlers and CanBeUnlocked use this cache rather
        /// than asking MetaUnlock again, so it is only current after Refresh has run.
        /// </summary>
        private bool unlocked;

        public string Id => artworkInfo.Id;
        public bool Unlocked => unlocked;

        public void Refresh()
        {
            unlocked = MetaUnlock.Instance.GetUnlockedMetaStatus(Id);
            // A null material makes the Image fall back to its default UI material, so only locked
            // tiles get the locked-artwork material.
            image.material = unlocked ? null : materialLockedArtwork;
            image.sprite = artworkInfo.RefTextureLow;
            // The mask and all three frames are reset first, so exactly one frame ends up active
            // whichever branch runs below.
            mask.enabled = false;
            goCadreUnlocked.SetActive(false);
            goCadrePayable.SetActive(false);
            goCadreUnpayable.SetActive(false);

            labelCost.text = "" + artworkInfo.Cost.ToString();
            labelTitle.text = "" + Localizer.Get(artworkInfo.TextLocalization);

            if (unlocked)
            {
                filter.SetActive(false);
                goCadreUnlocked.SetActive(true);
                labelCost.color = SettingsLinker.Instance.MetaUnlockSettings.ColorTextNormal;
                labelTitle.color = SettingsLinker.Instance.MetaUnlockSettings.ColorTextNormal;
            }
            else
            {
                filter.SetActive(true);

                if (HasEnoughMetaMoney())
                {
                    goCadrePayable.SetActive(true);
                    labelCost.color = SettingsLinker.Instance.MetaUnlockSettings.ColorTextNormal;
                    labelTitle.color = SettingsLinker.Instance.MetaUnlockSettings.ColorTextNormal;
                }
                else
                {
                    goCadreUnpayable.SetActive(true);
                    labelCost.color = SettingsLinker.Instance.MetaUnlockSettings.ColorTextInvalid;
                    labelTitle.color = SettingsLinker.Instance.MetaUnlockSettings.ColorTextInvalid;
                    // The mask is enabled only for a tile that is locked and unaffordable.
                    mask.enabled = true;
                }
            }

            // The box is shown for every locked tile, whether it is affordable or not.
            goBox.gameObject.SetActive(!unlocked);
        }

        public void Click()
        {
            // Clicks are ignored while pages slide, so a tile on a moving page can neither be
            // bought nor opened.
            if (MetaUnlockView.Instance.PageHolder.IsTweening())
            {
                return;
            }

            if (!unlocked)
            {
                if (HasEnoughMetaMoney())
                {
                    MetaUnlock.Instance.ChangeMetaMoney(-artworkInfo.Cost);
                    MetaUnlock.Instance.AddUnlockedMetaIndex(artworkInfo.Id);
                    // The save happens right after the money is spent and the id is recorded,
                    // before any display refresh.
                    SaveManager.Instance.Save(SaveManager.Instance.ApplicationSerializer, false);
                    Refresh();
                    MetaUnlockView.Instance.RefreshUI();
                    // RefreshPage re-runs Refresh on every tile of the page, which repeats the
                    // Refresh above for this tile and updates the payable frames of the others.
                    MetaUnlockView.Instance.RefreshPage();
                }
                else
                {
                    return;
                }
            }
            // This is reached both for an already unlocked tile and right after a purchase, so
            // buying opens the full-size artwork at once.
            MetaUnlockView.Instance.DisplayArtwork(artworkInfo.RefTextureHigh, artworkInfo.TextLocalization, artworkInfo.Id);
        }

        public void OnPointerEnter()
        {
            if (MetaUnlockView.Instance.PageHolder.IsTweening())
            {
                return;
            }

            // Only tiles that are unlocked or affordable grow on hover; locked, unaffordable tiles
            // stay at their scale.
            if (!unlocked && !CanBeUnlocked())
            {
                return;
            }

            if (tweenScale != null)
            {
                // Kill(true) completes the old tween, so the scale snaps to that tween's end value
                // before the new tween starts from there.
                tweenScale.Kill(true);
                tweenScale = null;
            }
            // The tile grows to 1.05 times its size over 0.25 seconds.
            tweenScale = transform.DOScale(1.05f, 0.25f).SetEase(Ease.OutQuad);
        }

        public void OnPointerExit()
        {
            if (tweenScale != null)
            {
                tweenScale.Kill(true);
                tweenScale = null;
            }
            // Unlike OnPointerEnter, there is no tweening or lock check here, so the tile always
            // returns to scale 1 on exit.
            tweenScale = transform.DOScale(1.0f, 0.25f).SetEase(Ease.InQuad);
        }

        public bool HasEnoughMetaMoney()
        {
            // An equal amount counts as enough: a cost of 50 with 50 meta money is payable.
            return MetaUnlock.Instance.MetaMoney >= artworkInfo.Cost;
        }

        public bool CanBeUnlocked()
        {
            return !unlocked && HasEnoughMetaMoney();
        }
    }
}
