/*
 * A category filter toggle in the town journal HUD that moves instead of scaling. It slides
 * between four anchored positions, on or off and hovered or at rest, taken from reference
 * RectTransforms. When a filter is bound it picks its on and off sprites by the filter's Id. Its
 * tooltip text depends on isOn, so it asks for a tooltip refresh after each click.
 */
using System;
using TPLib;

using TPLib.Localization;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kingdom.Run.Town.TownJournal.TownJournalHUD.Toggle
{
    public class TownJournalHUDFilterCategoryToggle : TownJournalHUDFilterToggle
    {
        /// <summary>
        /// Only the anchoredPosition of each reference rect is read, so these rects act as layout
        /// markers for the moving filter rect.
        /// </summary>
        [Serializable]
        public class TogglePositions
        {
            [SerializeField] RectTransform disabledFilterDefaultPosRect;
            [SerializeField] RectTransform disabledFilterHoverPosRect;
            [SerializeField] RectTransform enabledFilterDefaultPosRect;
            [SerializeField] RectTransform enabledFilterHoverPosRect;

            public RectTransform DisabledFilterDefaultPosRect { get => disabledFilterDefaultPosRect; }
            public RectTransform DisabledFilterHoverPosRect { get => disabledFilterHoverPosRect; }
            public RectTransform EnabledFilterDefaultPosRect { get => enabledFilterDefaultPosRect; }
            public RectTransform EnabledFilterHoverPosRect { get => enabledFilterHoverPosRect; }
        }

        [SerializeField] RectTransform filterRectTransform;
        [SerializeField] TogglePositions togglePositions;
        [SerializeField] Image activeFilterImg;
        [SerializeField] Image inactiveFilterImg;
        [SerializeField] DataSpriteDictionary dicoFilterEnabledSprites;
        [SerializeField] DataSpriteDictionary dicoFilterDisabledSprites;

        #region API
        /// <summary>
        /// The base call updates isOn and writes it into the bound filter; the position is then
        /// snapped to the rest spot that matches the new state.
        /// </summary>
        public override void ChangeFilter(bool enable)
        {
            base.ChangeFilter(enable);

            RefreshPosition();
        }

        /// <summary>
        /// The base call binds the filter and loads isOn from its FilterEnabled, so the sprite
        /// lookup by Id and the position both reflect the stored state.
        /// </summary>
        public override void SetTownJournalFilter(TownJournalFilter newJournalFilter)
        {
            base.SetTownJournalFilter(newJournalFilter);

            // When a sprite dictionary is not assigned, the matching image keeps its current
            // sprite.
            if (dicoFilterEnabledSprites != null)
            {
                activeFilterImg.sprite = dicoFilterEnabledSprites.GetSpriteById(LinkedJournalFilter.Id);
                // SetNativeSize resizes the image to the new sprite, because sprites for different
                // Ids may differ in size.
                activeFilterImg.SetNativeSize();
            }

            if (dicoFilterDisabledSprites != null)
            {
                inactiveFilterImg.sprite = dicoFilterDisabledSprites.GetSpriteById(LinkedJournalFilter.Id);
                inactiveFilterImg.SetNativeSize();
            }

            RefreshPosition();
        }
        #endregion API

        #region Buttons events
        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);

            // The hover offset depends on whether the filter is on, so each state has its own
            // hover position.
            if (isOn)
            {
                filterRectTransform.anchoredPosition = togglePositions.EnabledFilterHoverPosRect.anchoredPosition;
            }
            else
            {
                filterRectTransform.anchoredPosition = togglePositions.DisabledFilterHoverPosRect.anchoredPosition;
            }
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            // Leaving the toggle drops it back to the rest position for its current state instead
            // of restoring a saved value.
            RefreshPosition();
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            // The click can change isOn, and GetWord builds its text from isOn, so the tooltip is
            // told to rebuild its text.
            OnRefreshTooltip();
        }
        #endregion Buttons events

        #region Methods

        protected void RefreshPosition()
        {
            if (isOn)
            {
                filterRectTransform.anchoredPosition = togglePositions.EnabledFilterDefaultPosRect.anchoredPosition;
            }
            else
            {
                filterRectTransform.anchoredPosition = togglePositions.DisabledFilterDefaultPosRect.anchoredPosition;
            }
        }
        #endregion

        protected override void Start()
        {
            base.Start();
        }

        #region Tooltip

        public event Action OnRefreshTooltip = () => { };
        /// <summary>
        /// The tooltip stays off until SetTownJournalFilter binds a filter, because GetWord reads
        /// the filter's TextKey.
        /// </summary>
        public override bool CanDisplayTooltip()
        {
            return LinkedJournalFilter != null;
        }
        public override string GetWord()
        {
            // A filter that is on offers to hide its information, and one that is off offers to
            // show it; both wrap the filter's localized name in the chosen format key.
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
