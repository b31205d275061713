/*
 * Tooltip that explains why a villager's portrait carries a warning, switching one sentence object
 * on or off per reason for the villager given to SetContent.
 */
using TPLib.Localization;
using TPLib.UI;
using UnityEngine;

namespace Kingdom.Run.Villager.Identity.Portrait.Warning
{
	public class PortraitWarningTooltip : TooltipBase
	{
		public Villager Villager { get; private set; }
		[SerializeField]
		private GameObject homelessSentence;
		[SerializeField]
		private GameObject unemployedSentence;
		[SerializeField]
		private GameObject singleSentence;
		
		public void SetContent(Villager newVillager)
		{
			if (newVillager == Villager)
			{
				return;
			}
			Villager = newVillager;
		}

		protected override bool CanBeDisplayed()
		{
			return Villager != null;
		}

		protected override void RefreshContent()
		{
			// Unemployed applies to anyone past the baby step who has no building slot. Single
			// applies to unmarried villagers at the adult step or later in the age enum.
			bool isBaby = Villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId == AgeStepId.Baby;
			bool isAdult = Villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId >= AgeStepId.Adult;
			
			homelessSentence.SetActive(Villager.IsHomeless);
			unemployedSentence.SetActive(Villager.BuildingSlot == null && !isBaby);
			singleSentence.SetActive(!Villager.Family.MarriedCouple.IsMarried() && isAdult);
		}
	}
}
