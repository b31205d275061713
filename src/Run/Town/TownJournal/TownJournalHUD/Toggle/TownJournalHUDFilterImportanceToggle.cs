/*
 * An importance filter toggle that grows slightly under the pointer instead of moving. It swaps
 * its on and off sprites by the bound filter's Id without resizing them. Its tooltip, which is
 * always allowed, offers to hide or show the filter's information depending on isOn.
 */
using System;

using TPLib;
using TPLib.Localization;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kingdom.Run.Town.TownJournal.TownJournalHUD.Toggle
{
    public class TownJournalHUDFilterImportanceToggle : TownJournalHUDFilterToggle
    {
        [SerializeField] RectTransform filterRectTransform;
        [SerializeField] Image activeFilterImg;
        [SerializeField] Image inactiveFilterImg;
        [SerializeField] DataSpriteDictionary dicoFilterEnabledSprites;
        [SerializeField] DataSpriteDictionary dicoFilterDisabledSprites;
        /// <summary>
        /// Uniform scale factor applied while hovered. At 1.05 the rect grows by 5 percent on every
        /// axis.
        /// </summary>
        [SerializeField] float hoverScale = 1.05f;

        /// <summary>
        /// Holds the default zero vector until SetTownJournalFilter builds it, so a filter must be
        /// bound before the first hover.
        /// </summary>
        Vector3 hoverScaleVector;

        #region API
        public override void SetTownJournalFilter(TownJournalFilter newJournalFilter)
        {
            base.SetTownJournalFilter(newJournalFilter);

            if (dicoFilterEnabledSprites != null)
            {
                activeFilterImg.sprite = dicoFilterEnabledSprites.GetSpriteById(LinkedJournalFilter.Id);
            }

            if (dicoFilterDisabledSprites != null)
            {
                inactiveFilterImg.sprite = dicoFilterDisabledSprites.GetSpriteById(LinkedJournalFilter.Id);
            }

            // With hoverScale 1.05 this builds (1.05, 1.05, 1.05). It is rebuilt on each bind, so
            // inspector changes are picked up on the next bind.
            hoverScaleVector = new(hoverScale, hoverScale, hoverScale);
        }
        #endregion API

        #region Buttons events
        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);

            filterRectTransform.localScale = hoverScaleVector;
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);

            // Exiting always restores unit scale, whatever scale the rect had before the first
            // hover.
            filterRectTransform.localScale = Vector3.one;
        }
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            // GetWord depends on isOn, which a click can change, so listeners are asked to fetch
            // the tooltip text again.
            OnRefreshTooltip();
        }

        #endregion Buttons events

        #region Tooltip

        public event Action OnRefreshTooltip = () => { };
        public override bool CanDisplayTooltip()
        {
            return true;
        }
        public override string GetWord()
        {
            if (isOn)
            {
                return Localizer.Format(Constants.TownJournalHideInfos, Localizer.Get(LinkedJournalFilter.TextKey));
            }
            else
            {
                return Localizer.Format(Constants.TownJournalDisplayInfos, Localizer.Get(LinkedJournalFilter.TextKey));
            }
        }
        public override string GetLocalizedFilterName()
        {
            return null;
        }

        #endregion Tooltip
    }
}
