/*
 * Portrait panel that adds work-ability stars, a warning marker and a name tooltip for a villager.
 * Changing the villager updates the warning display, takes a building from the villager list's
 * current ordering and refreshes the stars. Name changes on the shown villager also trigger a
 * refresh.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Building;
using Kingdom.Run.Villager.FilterBar.Order;
using Kingdom.Run.Villager.Identity.Portrait.Warning;
using Kingdom.Run.Villager.Work;
using TPLib;
using TPLib.UI.Tooltips;
using System;
using System.Text;
using UnityEngine;

namespace Kingdom.Run.Villager.Identity.Portrait
{
	public class VillagerWorkAbilityPortrait : VillagerPortraitPanel, ITooltipMinimalisticClient
	{
		[SerializeField]
		private WorkAbilityStarsPanel starsPanel;
		[SerializeField]
		private VillagerWarningPortraitDisplay warningDisplay;
		[SerializeField]
		private TPGenericTooltipDisplayer tooltipDisplayer;
		
		public event Action OnRefreshTooltip = () => {};

		public Building.Building Building { get; set; }
		public WorkAbilityStarsPanel StarsPanel
		{
			get { return starsPanel; }
		}
		public Work.Work WorkOverride { get; set; }

		public override void ChangeVillager(Villager newVillager)
		{
			base.ChangeVillager(newVillager);
			if (warningDisplay != null)
			{
				warningDisplay.ChangeVillager(newVillager);
			}
			
			// A building is used only when the list is ordered by work ability; any other ordering
			// gives null.
			WorkAbilityOrdering WorkAbilityOrdering = UILinker.Instance.VillagerFilterBar.VillagersOrdering as WorkAbilityOrdering;
			Building.Building building = WorkAbilityOrdering?.Building;
			Building = building;
			Refresh();
		}

		public override void Refresh()
		{
			base.Refresh();
			// WorkOverride, when callers set it, is passed to the stars panel along with the
			// building and the villager.
			starsPanel.SetWorkEnvironment(Building, PortraitVillager, WorkOverride);
			starsPanel.RefreshStars();
		}

		protected override void Start()
		{
			base.Start();
			if (tooltipDisplayer != null)
			{
				tooltipDisplayer.SetTooltipClient(this);
			}
		}

		protected override void UnsubscribeFormerVillager()
		{
			base.UnsubscribeFormerVillager();
			PortraitVillager.Identity.Names.OnVillagerNamesChanged -= Refresh;
		}

		protected override void SubscribeNewVillager(Villager newVillager)
		{
			base.SubscribeNewVillager(newVillager);
			newVillager.Identity.Names.OnVillagerNamesChanged += Refresh;
		}

		/// <summary>
		/// GetTooltipLines reads PortraitVillager directly, so the tooltip depends on this guard.
		/// </summary>
		public bool CanDisplayTooltip()
		{
			return PortraitVillager != null;
		}

		public IconString[] GetTooltipLines()
		{
			// Builds a single line shaped like "Full Name (23 age-word) - work name". The age is
			// wrapped in the Number style, and the work name is shown in bold and formatted with
			// the villager as context.
			StringBuilder content = new StringBuilder();
			content.Append(PortraitVillager.Identity.FullName).AppendSpace();
			
			content.Append("(");
			content.AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty, PortraitVillager.Identity.PhysicalIdentity.PhysicalAging.Age);
			content.AppendSpace().AppendLocalised("VillagerBar_Tooltip_Age");
			content.Append(")");

			content.AppendSpace().Append("-").AppendSpace();
			content.AppendFormat("<b>{0}</b>",
				TPSingleton<TextFormattingManager>.Instance.Format(Work.Work.GetLocalizedWorkName(PortraitVillager.BuildingSlot), PortraitVillager)
			);
			
			return new IconString[] {
				new IconString(content.ToString(), null)
			};
		}
	}
}
