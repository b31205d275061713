/*
 * Shows the town's vital-need level as a flag image and a localized label, choosing one of three
 * tiers by comparing the decree owner's vital need ratio with the two recruitment need thresholds.
 * Show subscribes Refresh to the vital-need-fulfilled event and draws at once, and Hide removes
 * that subscription, so calls must be paired or Refresh would run once per extra subscription. The
 * same tier choice picks the colour id for the tooltip value, which shows current over total need,
 * while the title and description come from fixed localization keys. The tooltip displayer is
 * bound to this component in Start.
 */
using System;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Town;
using Kingdom.Run.Tutorial;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;
using TooltipClassInterface = TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
    public class NeighbourhoodPopupNeed : MonoBehaviour, TooltipClassInterface.ITooltipTitleClient, TooltipClassInterface.ITooltipClient, ITooltipDescriptionClient, ITooltipValueClient
    {
        #region Private variables
        [SerializeField] private NeighbourRecruitment neighbourSettings;
        [SerializeField] private Image flagImage;
        [SerializeField] private TextMeshProUGUI flagLabel;
        [SerializeField] private Sprite[] flagSprites;
        /// <summary>
        /// Each entry is used both as a localization key suffix and as a colour id in
        /// colorDictionary; this array and flagSprites are read at indices 0 to 2, one per tier.
        /// </summary>
        [SerializeField] private string[] flagStrings;
        [SerializeField] private TPGenericTooltipDisplayer genericTooltipDisplayer;
        [SerializeField] private DataColorDictionary colorDictionary;
        #endregion
        #region Methods
        public void Hide()
        {
            TPSingleton<TownManager>.Instance.DecreeOwner.OnVitalNeedFulfilled -= Refresh;
        }
        
        public void Show()
        {
            TPSingleton<TownManager>.Instance.DecreeOwner.OnVitalNeedFulfilled += Refresh;
            Refresh();
        }

        public void Refresh()
        {
            float vitalNeedRatio = TPSingleton<TownManager>.Instance.DecreeOwner.VitalNeedRatio;
            // Thresholds are tested from index 0 down, so index 0 acts as the highest tier: with
            // thresholds 0.8 and 0.4, a ratio of 0.5 fails the first, passes the second and shows
            // tier 1, and a ratio of 0.3 falls through to tier 2.
            if (vitalNeedRatio >= neighbourSettings.NeedThreshold[0])
            {
                flagImage.sprite = flagSprites[0];
                // The key is built by concatenation, so a flagStrings entry must match the suffix
                // of an existing NeighbourhoodPopup_Needs key.
                flagLabel.text = Localizer.Get("NeighbourhoodPopup_Needs" + flagStrings[0]);
            }
            else if (vitalNeedRatio >= neighbourSettings.NeedThreshold[1])
            {
                flagImage.sprite = flagSprites[1];
                flagLabel.text = Localizer.Get("NeighbourhoodPopup_Needs" + flagStrings[1]);
            }
            else
            {
                flagImage.sprite = flagSprites[2];
                flagLabel.text = Localizer.Get("NeighbourhoodPopup_Needs" + flagStrings[2]);
            }
        }
        #endregion
        #region Tooltip
        public event Action OnRefreshTooltip = () => { };
        private void Start()
        {
            // With no displayer assigned the null-conditional skips binding, and this component
            // never serves a tooltip.
            genericTooltipDisplayer?.SetTooltipClient(this);
        }
        public bool CanDisplayTooltip()
        {
            return true;
        }

        public string GetTotalValueTooltipText()
        {
            float vitalNeedRatio = TPSingleton<TownManager>.Instance.DecreeOwner.VitalNeedRatio;
            string id;
            // Same tier order as Refresh, so the colour of the tooltip value matches the flag
            // currently shown.
            if (TPSingleton<TownManager>.Instance.DecreeOwner.VitalNeedRatio >= neighbourSettings.NeedThreshold[0])
            {
                id = flagStrings[0];
            }
            else if (TPSingleton<TownManager>.Instance.DecreeOwner.VitalNeedRatio >= neighbourSettings.NeedThreshold[1])
            {
                id = flagStrings[1];
            }
            else
            {
                id = flagStrings[2];
            }
            string colorHexCode = colorDictionary.GetColorHexCodeById(id);
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            // Builds TextMeshPro rich text: the current and total vital need, for example 3/10,
            // wrapped in the "Number" style and the tier's colour.
            result.AppendFormat("<color=#{0}>", colorHexCode);
            result.Append("<style=\"Number\">");
            result.Append(TPSingleton<TownManager>.Instance.DecreeOwner.VitalNeedCurrent).Append("/").Append(TPSingleton<TownManager>.Instance.DecreeOwner.VitalNeedTotal);
            result.Append("</style>");
            result.Append("</color>");
            return result.ToString();
        }

        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return Localizer.Get("NeighbourhoodPopup_VitalNeed_Description");
        }

        public string GetTitleTooltipText()
        {
            return Localizer.Get("NeighbourhoodPopup_VitalNeed_Title");
        }
        #endregion
    }
}
