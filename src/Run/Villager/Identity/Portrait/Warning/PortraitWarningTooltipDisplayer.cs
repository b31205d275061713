/*
 * Opens the portrait warning tooltip for the villager held in Villager and hands that villager
 * over when the base displayer fills the tooltip.
 */
using System;
using TPLib.UI;

namespace Kingdom.Run.Villager.Identity.Portrait.Warning
{
	public class PortraitWarningTooltipDisplayer : TooltipBaseDisplayer
	{
		private PortraitWarningTooltip portraitWarningTooltip;
		public Villager Villager { get; set; }

		protected override Type TooltipType
		{
			get
			{
				return typeof(PortraitWarningTooltip);
			}
		}

		protected override bool CanDisplayTooltip()
		{
			return true;
		}

		protected override void SetTooltipContent(TooltipBase tooltip)
		{
			base.SetTooltipContent(tooltip);
			portraitWarningTooltip = (PortraitWarningTooltip)tooltip;
			portraitWarningTooltip.SetContent(Villager);
		}

		/// <summary>
		/// On disable, the tooltip is hidden only if it is displayed and still showing this
		/// displayer's villager, so a tooltip showing someone else stays open.
		/// </summary>
		private void OnDisable()
		{
			if (portraitWarningTooltip != null)
			{
				bool isDisplayed = portraitWarningTooltip.Displayed;
				bool existsVillager = Villager != null;
				
				if (isDisplayed && existsVillager)
				{
					bool displayedSameVillager = portraitWarningTooltip.Villager != null && portraitWarningTooltip.Villager == Villager;
					if (displayedSameVillager)
					{
						DisplayTooltip(false);
					}
				}
			}
		}
	}
}
