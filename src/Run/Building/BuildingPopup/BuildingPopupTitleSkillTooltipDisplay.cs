/*
 * Builds the tooltip for a building's primary skill and hands it to a generic tooltip displayer: a
 * title, a description, a trait list and two-line detail entries for each effect. The component
 * registers itself with the displayer in Start. ChangeBuilding swaps the building and rebuilds the
 * cached trait list, and Refresh raises OnRefreshTooltip so the displayer can ask for the texts
 * again. Detail entries are gathered in a fixed order: produced resources, consumed resources for
 * illegal buildings only, services, traits, then relations. Most getters read LinkedBuilding
 * without a null check, so they depend on CanDisplayTooltip returning true first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Misc;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TooltipClassInterface = TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;
using Trait = Kingdom.Run.Villager.Trait.Trait;

namespace Kingdom.Run.Building.BuildingPopup
{
	public class BuildingPopupTitleSkillTooltipDisplay : MonoBehaviour,
		TooltipClassInterface.ITooltipTitleClient,
		TooltipClassInterface.ITooltipClient,
		ITooltipTraitsClient,
		ITooltipDescriptionClient,
		ITooltipComplexComputationClient
	{
		[SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;

		[SerializeField] private DataColorDictionary skillColors;

		/// <summary>
		/// Starting with an empty delegate lets Refresh raise the event even when no handler is
		/// subscribed.
		/// </summary>
		public event Action OnRefreshTooltip = delegate { };

		public Building LinkedBuilding { get; private set; }

		public void ChangeBuilding(Building newBuilding)
		{
			// Setting the same building again returns early, so the trait cache is not rebuilt for
			// nothing.
			if (newBuilding == LinkedBuilding)
			{
				return;
			}

			LinkedBuilding = newBuilding;
			// This is the only place the trait cache is filled, so the trait lines show the
			// building as it was at the last change.
			InitTraitsAndBaseAmount();
		}

		public void Refresh()
		{
			OnRefreshTooltip();
		}

		private void Start()
		{
			tooltipDisplayer.SetTooltipClient(this, true);
		}

		/// <summary>
		/// Pairs each trait with its base villager count. Regular trait additions come first, in
		/// array order, and the illicit trait addition, if any, comes last.
		/// </summary>
		private readonly List<Tuple<Trait, int>> traitsAndBaseAmount = new List<Tuple<Trait, int>>();

		private void InitTraitsAndBaseAmount()
		{
			if (LinkedBuilding == null)
				return;
			traitsAndBaseAmount.Clear();
			// Both the null check and the length check have to pass before the regular traits are
			// read.
			if (LinkedBuilding.BuildingEffects.ProductionsEffects.TraitAddition.TraitEffect != null && LinkedBuilding.BuildingEffects.ProductionsEffects.TraitAddition.TraitEffect.Traits.Length > 0)
				for (int i = 0; i < LinkedBuilding.BuildingEffects.ProductionsEffects.TraitAddition.TraitEffect.Traits.Length; i++)
				{
					TraitAndVillagerAmountWithBonus traitAndVillagerAmountWithBonus = LinkedBuilding.BuildingEffects.ProductionsEffects.TraitAddition.TraitEffect.Traits[i];
					// Only BaseVillager is stored. Any bonus on the villager amount is not part of
					// the tooltip.
					traitsAndBaseAmount.Add(new Tuple<Trait, int>(traitAndVillagerAmountWithBonus.Trait, traitAndVillagerAmountWithBonus.VillagerAmount.BaseVillager));
				}

			// The illicit effect adds at most one entry.
			if (LinkedBuilding.BuildingEffects.ProductionsEffects.IllicitTraitAddition.TraitEffect != null)
			{
				RandomAddTraitBuildingEffect traitEffect = LinkedBuilding.BuildingEffects.ProductionsEffects.IllicitTraitAddition.TraitEffect;
				traitsAndBaseAmount.Add(new Tuple<Trait, int>(traitEffect.TraitToAdd, traitEffect.BaseVillagerNb));
			}
		}

		public bool CanDisplayTooltip()
		{
			return LinkedBuilding != null;
		}

		public string GetTitleTooltipText()
		{
			return Localizer.Format("BuildingPopupTitle_SkillTooltip_Title", GetSkillLocalizedName());
		}

		public StringCanDisplayTrait GetDescriptionTooltipText()
		{
			// Buildings with a service effect get the service description key, and all others get
			// the generic one.
			return Localizer.Get(LinkedBuilding.BuildingEffects.ProductionsEffects.ServiceModification.ServiceEffect != null ? "BuildingPopupTitle_SkillTooltip_ServiceDescription" : "BuildingPopupTitle_SkillTooltip_Description");
		}

		/// <summary>
		/// The order of these calls is the order of the entries in the tooltip.
		/// </summary>
		public ImportanceStrings[] GetComplexComputationDetailsTooltipTexts()
		{
			List<ImportanceStrings> importanceStringsArray = new List<ImportanceStrings>();
			GetResourcesImportanceStrings(ref importanceStringsArray);
			// Consumption entries appear only when the building is an IllegalBuilding.
			if (LinkedBuilding is IllegalBuilding)
			{
				GetConsumeResourcesImportanceStrings(ref importanceStringsArray);
			}

			GetServicesImportanceStrings(ref importanceStringsArray);
			GetTraitsImportanceStrings(ref importanceStringsArray);
			GetRelationsImportanceStrings(ref importanceStringsArray);
			return importanceStringsArray.ToArray();
		}

		public Trait[] GetTraitsForTooltip()
		{
			// Returns null, not an empty array, when no traits are cached.
			if (traitsAndBaseAmount.Count > 0)
			{
				List<Trait> traits = new List<Trait>();
				for (int i = 0; i < traitsAndBaseAmount.Count; i++)
				{
					traits.Add(traitsAndBaseAmount[i].Item1);
				}

				return traits.ToArray();
			}

			return null;
		}

		private void GetTraitsImportanceStrings(ref List<ImportanceStrings> importanceStringsArray)
		{
			if (traitsAndBaseAmount.Count > 0)
			{
				for (int i = 0; i < traitsAndBaseAmount.Count; i++)
				{
					StringBuilder builder = new StringBuilder()
						.AppendFormat("<color=#{0}>", "603E2C")
						.AppendLocalised(traitsAndBaseAmount[i].Item1.NameLocaKey)
						.Append("</color>");
					// The count is passed without a sign. For example, a base of 2 fills the first
					// line with "2" and the coloured trait name, and the second line reads "+ "
					// followed by the malus label holding the skill icon and name.
					ImportanceStrings importanceStrings = WriteEffectBothLines(traitsAndBaseAmount[i].Item2.ToString(), GetSkillLocalizedName(true), builder.ToString(), "+", "BuildingPopupTitle_SkillTooltip_TraitEffectBaseQuantity", "BuildingPopupTitle_SkillTooltip_EffectMalusLabel");
					// Attaching the trait reference lets the displayer show the trait next to this
					// entry.
					importanceStrings.ShouldDisplayTrait = true;
					importanceStrings.Traits = new RefTrait[1]
					{
						traitsAndBaseAmount[i].Item1.ToRefTrait(TPLib.UI.Direction.Right, 1f)
					};
					importanceStringsArray.Add(importanceStrings);
				}
			}
		}

		private void GetRelationsImportanceStrings(ref List<ImportanceStrings> importanceStringsArray)
		{
			if (LinkedBuilding.BuildingEffects.ProductionsEffects == null)
				return;
			// The null-conditional treats a missing AddRelation the same as having no relation
			// effect. The entry is a single label line with no amount.
			if (LinkedBuilding.BuildingEffects.ProductionsEffects.AddRelation?.RelationsEffect != null)
			{
				ImportanceStrings importanceStrings = new ImportanceStrings();
				StringBuilder builder = new StringBuilder();
				builder.AppendLocalised("BuildingPopupTitle_SkillTooltip_NobleRelationLabel");
				importanceStrings.Add(builder.ToImportanceString(0));
				importanceStringsArray.Add(importanceStrings);
			}
		}

		private void GetConsumeResourcesImportanceStrings(ref List<ImportanceStrings> importanceStringsArray)
		{
			if (LinkedBuilding.BuildingEffects.ProductionsEffects == null)
				return;
			// Need conditions and random production conditions each give one negated entry per
			// cost.
			if (LinkedBuilding.BuildingEffects.ProductionsEffects.ResourceNeed.NeedConditions.Count > 0)
			{
				for (int i = 0; i < LinkedBuilding.BuildingEffects.ProductionsEffects.ResourceNeed.NeedConditions.Count; i++)
				{
					ResourceCostWithBonus needCondition = LinkedBuilding.BuildingEffects.ProductionsEffects.ResourceNeed.NeedConditions[i].ResourceCost;
					string text = new StringBuilder()
						.AppendFormat("<sprite name=\"{0}\">", needCondition.BaseResource.Resource.Id)
						.AppendSpace()
						.AppendFormat("<color=#{0}>", "603E2C")
						.AppendLocalised(needCondition.BaseResource.Resource.NameLocaKey)
						.Append("</color>")
						.ToString();
					// The amount is rounded first, then negated: Mathf.RoundToInt rounds 2.5 to 2, so
					// it prints "-2".
					ImportanceStrings importanceStrings = WriteEffectBothLines((Mathf.RoundToInt(needCondition.BaseResource.Amount) * -1).ToString(), GetSkillLocalizedName(true), text, "-", "BuildingPopupTitle_SkillTooltip_ServiceEffectBaseQuantity", "BuildingPopupTitle_SkillTooltip_EffectMalusLabel");
					importanceStringsArray.Add(importanceStrings);
				}
			}

			if (LinkedBuilding.BuildingEffects.ProductionsEffects.ResourceNeed.RandomResourceProductionConditions.Count > 0)
			{
				for (int j = 0; j < LinkedBuilding.BuildingEffects.ProductionsEffects.ResourceNeed.RandomResourceProductionConditions.Count; j++)
				{
					ResourceCostWithBonus randomCondition = LinkedBuilding.BuildingEffects.ProductionsEffects.ResourceNeed.RandomResourceProductionConditions[j].ResourceCost;
					// Unlike the other entries, the resource name here gets no colour tag.
					string randomConditionText = new StringBuilder()
						.AppendFormat("<sprite name=\"{0}\">", randomCondition.BaseResource.Resource.Id)
						.AppendSpace()
						.AppendLocalised(randomCondition.BaseResource.Resource.NameLocaKey)
						.ToString();
					ImportanceStrings importanceStrings = WriteEffectBothLines((Mathf.RoundToInt(randomCondition.BaseResource.Amount) * -1).ToString(), GetSkillLocalizedName(true), randomConditionText, "-", "BuildingPopupTitle_SkillTooltip_ServiceEffectBaseQuantity", "BuildingPopupTitle_SkillTooltip_EffectMalusLabel");
					importanceStringsArray.Add(importanceStrings);
				}
			}
		}

		private void GetResourcesImportanceStrings(ref List<ImportanceStrings> importanceStringsArray)
		{
			if (LinkedBuilding.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect == null)
				return;
			for (int i = 0; i < LinkedBuilding.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.ResourcesProduce.Length; i++)
			{
				// From the second resource on, the loop stops unless the production unlock state
				// is set. Without the unlock, only the first resource is listed.
				if (i > 0 && !LinkedBuilding.BuildingUpgrades.UnlockProduction.UnlockProductionState)
					break;
				ResourceAmountWithBonus bonus = LinkedBuilding.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.ResourcesProduce[i];
				Run.Building.BuildingUpgrade.BuildingUpgrades.UpgradeProduction upgradeProduction = LinkedBuilding.BuildingUpgrades.GetProductionAtIndex(i);
				// When no upgrade exists at this index, the multiplier is 1. For example, an
				// amount of 3 with a boost of 1.5 gives RoundToInt(4.5), which is 4, because
				// Mathf.RoundToInt rounds halves to even.
				int amount = Mathf.RoundToInt(bonus.BaseResource.Amount * (upgradeProduction?.BoostProductionPercentage ?? 1f));
				string text = new StringBuilder()
					.AppendFormat("<sprite name=\"{0}\">", bonus.BaseResource.Resource.Id)
					.AppendSpace()
					.AppendFormat("<color=#{0}>", "603E2C")
					.AppendLocalised(bonus.BaseResource.Resource.NameLocaKey)
					.Append("</color>")
					.ToString();
				ImportanceStrings importanceStrings = WriteEffectBothLines(amount.ToString(), GetSkillLocalizedName(true), text, "+", "BuildingPopupTitle_SkillTooltip_ResourceEffectBaseQuantity", "BuildingPopupTitle_SkillTooltip_EffectBonusLabel");
				importanceStringsArray.Add(importanceStrings);
			}
		}

		private void GetServicesImportanceStrings(ref List<ImportanceStrings> importanceStringsArray)
		{
			// The type pattern makes any service effect that is not an AffectServiceBuildingEffect
			// end the method with no entries.
			if (LinkedBuilding.BuildingEffects.ProductionsEffects.ServiceModification.ServiceEffect == null || !(LinkedBuilding.BuildingEffects.ProductionsEffects.ServiceModification.ServiceEffect is AffectServiceBuildingEffect affectServiceBuildingEffect))
				return;
			// Called before the loop reads ServicesAffected.
			affectServiceBuildingEffect.GetTargetedServices();
			for (int i = 0; i < affectServiceBuildingEffect.ServicesAffected.Length; i++)
			{
				AffectServiceBuildingEffect.ServiceAmountWithBonus serviceAmountWithBonus = affectServiceBuildingEffect.ServicesAffected[i];
				// The modifier is rounded and then negated. For example, -2 becomes 2 and shows
				// "+2", while 3 becomes -3 and shows "-3". The signed amount also picks the sprite
				// id.
				int amount = Mathf.RoundToInt(serviceAmountWithBonus.BaseServiceAmountWithModifier) * -1;
				string text = new StringBuilder()
					.AppendFormat("<sprite name=\"{0}\">", serviceAmountWithBonus.ServiceAffected.GetIdForSpriteAsset(amount))
					.AppendSpace()
					.AppendFormat("<color=#{0}>", "603E2C")
					.AppendLocalised(serviceAmountWithBonus.ServiceAffected.NameLocaKey)
					.Append("</color>")
					.ToString();
				// An explicit "+" is added only for positive values. Negative values already carry
				// a minus, and zero shows "0".
				ImportanceStrings importanceStrings = WriteEffectBothLines((amount > 0 ? "+" : string.Empty) + amount, GetSkillLocalizedName(true), text, "+", "BuildingPopupTitle_SkillTooltip_ServiceEffectBaseQuantity", "BuildingPopupTitle_SkillTooltip_EffectBonusLabel");
				importanceStringsArray.Add(importanceStrings);
			}
		}

		/// <summary>
		/// The first line, at importance 0, formats firstLineKey with the value and the effect
		/// text. The second line, at importance 1, is the sign, a space, then secondLineKey
		/// formatted with the skill text.
		/// </summary>
		private ImportanceStrings WriteEffectBothLines(string value, string skill, string other, string sign, string firstLineKey, string secondLineKey)
		{
			ImportanceStrings strings = new ImportanceStrings();
			StringBuilder builder = new StringBuilder().AppendFormatLocalised(firstLineKey, value, other);
			strings.Add(builder.ToImportanceString(0));
			StringBuilder secondLineBuilder = new StringBuilder().Append(sign).AppendSpace().AppendFormatLocalised(secondLineKey, skill);
			strings.Add(secondLineBuilder.ToImportanceString(1));
			return strings;
		}

		/// <summary>
		/// Returns the skill's coloured name, prefixed when asked with its icon and a space wrapped
		/// in nobr. With no primary skill, both parts are null and concatenate as empty, so only
		/// the nobr space is left when addIcon is true.
		/// </summary>
		private string GetSkillLocalizedName(bool addIcon = false)
		{
			string buildingSkillText = string.Empty;
			buildingSkillText = LinkedBuilding.BuildingProfile.BuildingPrimarySkill?.ColoredLocalizedName;
			string buildingSkillIconText = LinkedBuilding.BuildingProfile.BuildingPrimarySkill?.IconText;
			return (addIcon ? buildingSkillIconText + "<nobr> </nobr>" : string.Empty) + buildingSkillText;
		}
	}
}
