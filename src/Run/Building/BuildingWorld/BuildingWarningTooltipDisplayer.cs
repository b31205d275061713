/*
 * Opens a BuildingWarningTooltip for the building held in its Building property, passing that
 * building on in SetTooltipContent. When this component is disabled while the tooltip it last
 * filled is still displayed, it hides that tooltip.
 */
using System;
using TPLib.UI;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingWorld
{
	public class BuildingWarningTooltipDisplayer : TooltipBaseDisplayer
	{
		public Building Building { get; set; }

		private BuildingWarningTooltip buildingWarningTooltip;

		protected override Type TooltipType => typeof(BuildingWarningTooltip);

		protected override bool CanDisplayTooltip()
		{
			return true;
		}

		protected override void SetTooltipContent(TooltipBase tooltip)
		{
			base.SetTooltipContent(tooltip);

			buildingWarningTooltip = (BuildingWarningTooltip)tooltip;
			buildingWarningTooltip.SetContent(Building);
		}

		private void OnDisable()
		{
			if (buildingWarningTooltip != null && buildingWarningTooltip.Displayed)
			{
				DisplayTooltip(false);
			}
		}
	}
}
