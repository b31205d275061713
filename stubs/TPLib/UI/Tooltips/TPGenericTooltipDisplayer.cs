// Replacement for the studio's TPLib library (TPLib.UI.Tooltips.TPGenericTooltipDisplayer): shows the generic tooltip for a client while the pointer is over its object.
using System;
using System.Collections.Generic;
using TPLib.UI.Tooltips.ConstantTooltipClients;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace TPLib.UI.Tooltips
{
    /// <summary>
    /// Shows the generic tooltip (the one set here, else the live TPGenericTooltip) with the parts named in tooltipTypes,
    /// filled from the client given by SetTooltipClient (or, until then, the constant client set in data).
    /// </summary>
    public class TPGenericTooltipDisplayer : TooltipBaseDisplayer
    {
        [SerializeField] private TPGenericTooltip genericTooltip;
        [SerializeField] private List<string> tooltipTypes = new List<string>();
        [SerializeField] private ConstantTooltipClient constantTooltipClient;
        [SerializeField] private TPScriptableConstantTooltipClient scriptableTooltipClient;

        ITooltipClient client;
        bool allowEvenIfEmpty;

        protected override Type TooltipType => typeof(TPGenericTooltip);

        protected virtual void Awake()
        {
            if (client != null)
                return;
            if (constantTooltipClient != null)
            {
                constantTooltipClient.Init();
                client = constantTooltipClient;
            }
            else if (scriptableTooltipClient != null)
            {
                client = scriptableTooltipClient;
            }
        }

        /// <summary>Shows this client from now on (the tooltip is refreshed if it is showing it).</summary>
        public void SetTooltipClient(ITooltipClient client, bool allowEvenIfEmpty = false)
        {
            this.client = client;
            this.allowEvenIfEmpty = allowEvenIfEmpty;
            if (ShownTooltip is TPGenericTooltip shown)
            {
                SetTooltipContent(shown);
                shown.Refresh();
            }
        }

        protected override TooltipBase GetTooltip() => genericTooltip != null ? genericTooltip : base.GetTooltip();

        protected override bool CanDisplayTooltip() => client != null && client.CanDisplayTooltip();

        protected override void SetTooltipContent(TooltipBase tooltip)
        {
            base.SetTooltipContent(tooltip);
            ((TPGenericTooltip)tooltip).SetContent(client, tooltipTypes, allowEvenIfEmpty);
        }
    }
}
