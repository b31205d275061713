/*
 * Tooltip client for the construction popup's pay button. Start registers it with the generic
 * tooltip displayer. The tooltip shows a localized "missing resources" word only while the popup
 * has a linked building that is not payable.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using System;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Building.Display
{
    public class ConstructionPayButtonTooltipDisplayer : MonoBehaviour, ITooltipSingleWordClient
    {
        public event Action OnRefreshTooltip = delegate { };

        public static class Constants
        {
            public const string MissingResources = "ConstructionPopup_MissingResources";
        }

        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;

        Kingdom.Run.Building.Construction.ConstructionPopup.ConstructionPopup constructionPopup;

        void Start()
        {
            // The popup is looked up once here, so CanDisplayTooltip depends on Start having run.
            constructionPopup = TPSingleton<UILinker>.Instance.ConstructionPopup;
            tooltipDisplayer.SetTooltipClient(this, true);
        }

        public bool CanDisplayTooltip()
        {
            // If the popup has no linked building, no tooltip is shown.
            return constructionPopup.LinkedBuilding != null && !constructionPopup.LinkedBuilding.IsPayable();
        }

        public string GetWord()
        {
            return Localizer.Get(Constants.MissingResources);
        }
    }
}
