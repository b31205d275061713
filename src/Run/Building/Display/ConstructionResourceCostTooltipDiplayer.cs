/*
 * Tooltip client for one construction cost entry. Once registered in Start, it shows the localized
 * name of that cost's resource.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using System;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Building.Display
{
    public class ConstructionResourceCostTooltipDiplayer : MonoBehaviour, ITooltipSingleWordClient
    {
        public event Action OnRefreshTooltip = delegate { };

        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;
        [SerializeField] private Kingdom.Run.Building.Construction.ConstructionPopup.ConstructionCostDisplay constructionCostDisplay;

        void Start()
        {
            tooltipDisplayer.SetTooltipClient(this, true);
        }

        public bool CanDisplayTooltip()
        {
            // The whole chain from cost display to cost to resource must be set. GetWord
            // dereferences the same chain without checks, so it gives a word only when this
            // returns true.
            return constructionCostDisplay != null && constructionCostDisplay.ResourceCost != null && constructionCostDisplay.ResourceCost.Resource != null;
        }

        public string GetWord()
        {
            return Localizer.Get(constructionCostDisplay.ResourceCost.Resource.NameLocaKey);
        }
    }
}
