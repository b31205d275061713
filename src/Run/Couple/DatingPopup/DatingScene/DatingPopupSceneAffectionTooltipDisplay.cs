/*
 * Supplies the content of the affection gauge tooltip for the potential couple in the dating
 * space. It implements the title, value, description and effects tooltip client interfaces and
 * registers itself with a generic tooltip displayer in Start. The couple is looked up again on
 * each call, and CanDisplayTooltip hides the tooltip when there is none.
 */
using System;
using Framework;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup.DatingScene
{
    public class DatingPopupSceneAffectionTooltipDisplay : MonoBehaviour, ITooltipTitleClient, ITooltipValueClient, ITooltipDescriptionClient, ITooltipEffectsClient
    {
        #region public events and delegates
        /// <summary>
        /// Starts with an empty handler so invoking it never meets a null delegate.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };
        #endregion
        /// <summary>
        /// Null when no dating space exists, which is what CanDisplayTooltip checks.
        /// </summary>
        public Couple LinkedCouple => DatingSpace.Exist() ? DatingSpace.Instance.PotentialCouple : null;

        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return Localizer.Get("MarriedCouple_AffectionGaugeTooltip_Description");
        }

        public bool CanDisplayTooltip()
        {
            return LinkedCouple != null;
        }

        /// <summary>
        /// A single effect line states the minimum affection a match requires, shown as a
        /// percentage.
        /// </summary>
        public EffectsTooltipData[] GetEffectsTooltipTexts()
        {
            if (!CanDisplayTooltip()) return null;
            return new EffectsTooltipData[]
            {
                new EffectsTooltipData(Localizer.Format("DatingPopup_Dating_DateRequiredAffectionTooltip", DatingSpace.Instance.MinimumAffectionToMatch.ShowAsPercentage()))
            };
        }

        public string GetTitleTooltipText()
        {
            return Localizer.Get("MarriedCouple_AffectionGaugeTooltip_Title");
        }

        /// <summary>
        /// Has no null check of its own; it relies on CanDisplayTooltip having been checked first.
        /// </summary>
        public string GetTotalValueTooltipText()
        {
            return LinkedCouple.CoupleAffection.GetAffection().ShowAsPercentage();
        }
        
        
        #region Attributes
        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;
        #endregion
        
        #region Unity life cycle
        private void Start()
        {
            tooltipDisplayer.SetTooltipClient(this);
        }
        #endregion
    }
}
