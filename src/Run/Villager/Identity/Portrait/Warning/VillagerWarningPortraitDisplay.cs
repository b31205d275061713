/*
 * Shows a warning marker on a villager portrait when the villager is homeless, has no work slot
 * past babyhood, or is unmarried from the adult step on. It also supplies a tooltip that lists
 * each reason with an icon. The marker is recomputed when the villager changes, on that villager's
 * work and aging events, and on global house, family, breakup and warning-visibility events. The
 * global subscriptions are made in Start and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Couple;
using Kingdom.Run.Family;
using Kingdom.Run.House;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using TPLib.UI.Tooltips;
using UnityEngine;

namespace Kingdom.Run.Villager.Identity.Portrait.Warning
{
	public class VillagerWarningPortraitDisplay : MonoBehaviour, ITooltipMinimalisticClient
	{
		public Villager Villager { get; private set; }
		[SerializeField]
		private GameObject portraitWarning;
		[SerializeField]
		private TPGenericTooltipDisplayer portraitWarningTooltipDisplayer;
		
		public event Action OnRefreshTooltip = () => {};

		/// <summary>
		/// Per-villager subscriptions move from the old villager to the new one before the marker
		/// is recomputed, so only the shown villager's events reach this component.
		/// </summary>
		public void ChangeVillager(Villager newVillager)
		{
			if (newVillager == Villager)
			{
				return;
			}
			if (Villager != null)
			{
				Villager.OnWorkChanged -= ChangeWarningDisplay;
				Villager.Identity.PhysicalIdentity.PhysicalAging.OnAgingChanged -= ChangeWarningDisplay;
			}
			if (newVillager != null)
			{
				newVillager.OnWorkChanged += ChangeWarningDisplay;
				newVillager.Identity.PhysicalIdentity.PhysicalAging.OnAgingChanged += ChangeWarningDisplay;
			}
			Villager = newVillager;
			ChangeWarningDisplay();
		}

		private void ChangeWarningDisplay()
		{
			// With no villager the marker keeps its current state; when set, the global hide flag
			// overrides every reason.
			if (Villager != null)
			{
				if (UILinker.IsWarningDisplayHidden)
				{
					portraitWarning.SetActive(false);
				}
				else
				{
					bool isBaby = Villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId == AgeStepId.Baby;
					bool isAdult = Villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId >= AgeStepId.Adult;
					
					bool displayWarning =
						Villager.IsHomeless
						||
						(Villager.BuildingSlot == null && !isBaby)
						||
						(!Villager.Family.MarriedCouple.IsMarried() && isAdult);
					
					portraitWarning.SetActive(displayWarning);
				}
			}
		}

		/// <summary>
		/// Static events would keep calling into this destroyed component, so every subscription
		/// made in Start is removed here, along with the villager's own.
		/// </summary>
		private void OnDestroy()
		{
			House.House.OnHouseChanged -= ChangeWarningDisplay;
			Family.Family.OnFamilyChanged -= ChangeWarningDisplay;
			MarriedCouple.OnAfterBreakingUp -= ChangeWarningDisplay;
			UILinker.OnIsWarningDisplayHiddenChanged -= ChangeWarningDisplay;
			if (Villager != null)
			{
				Villager.OnWorkChanged -= ChangeWarningDisplay;
				Villager.Identity.PhysicalIdentity.PhysicalAging.OnAgingChanged -= ChangeWarningDisplay;
			}
		}

		private void Start()
		{
			House.House.OnHouseChanged += ChangeWarningDisplay;
			Family.Family.OnFamilyChanged += ChangeWarningDisplay;
			MarriedCouple.OnAfterBreakingUp += ChangeWarningDisplay;
			UILinker.OnIsWarningDisplayHiddenChanged += ChangeWarningDisplay;
			
			// Registers this component as the tooltip's content source.
			portraitWarningTooltipDisplayer.SetTooltipClient(this);
			ChangeWarningDisplay();
		}

		/// <summary>
		/// Uses the same three reasons as the marker but does not check the global hide flag.
		/// </summary>
		public bool CanDisplayTooltip()
		{
			if (Villager != null)
			{
				bool isBaby = Villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId == AgeStepId.Baby;
				bool isAdult = Villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId >= AgeStepId.Adult;
				
				return Villager.IsHomeless || (Villager.BuildingSlot == null && !isBaby) || (!Villager.Family.MarriedCouple.IsMarried() && isAdult);
			}
			return false;
		}

		public IconString[] GetTooltipLines()
		{
			if (Villager == null)
			{
				return null;
			}
			
			bool isBaby = Villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId == AgeStepId.Baby;
			bool isAdult = Villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId >= AgeStepId.Adult;
			
			// Adds one line per reason in the order homeless, unemployed, single. For example, a
			// homeless unmarried adult with a job gets two lines.
			List<IconString> lines = new List<IconString>();
			
			if (Villager.IsHomeless)
			{
				lines.Add(new IconString(null, null)
				{
					Text = Localizer.Get("PortraitWarningTooltip_Sentence_Homeless"),
					Icon = TPSingleton<TooltipManager>.Instance.GetSprite("Homeless"),
				});
			}
			if (Villager.BuildingSlot == null && !isBaby)
			{
				lines.Add(new IconString(null, null)
				{
					Text = Localizer.Get("PortraitWarningTooltip_Sentence_Unemployed"),
					Icon = TPSingleton<TooltipManager>.Instance.GetSprite("Unemployed"),
				});
			}
			if (!Villager.Family.MarriedCouple.IsMarried() && isAdult)
			{
				lines.Add(new IconString(null, null)
				{
					Text = Localizer.Get("PortraitWarningTooltip_Sentence_Single"),
					Icon = TPSingleton<TooltipManager>.Instance.GetSprite("Single"),
				});
			}
			
			return lines.ToArray();
		}
	}
}
