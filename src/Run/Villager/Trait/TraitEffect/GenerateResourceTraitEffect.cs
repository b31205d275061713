/*
 * Grants a resource to the town on behalf of a villager's trait, as a one-off amount on trigger
 * and as a standing production entry of type Traits while enabled. The amount goes through an
 * optional local difficulty modifier, which may fold in the resource's own global production
 * modifier. If the resource is not produced yet, EnableEffect subscribes to its OnProducedChanged
 * event. RefreshResourceProducedChange then registers the production once the resource is produced
 * and the villager is in town, and unsubscribes itself. DisableEffect unsubscribes and resets the
 * production entry.
 */
using System;
using Framework;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.RunSettings;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
	[Serializable]
	public class GenerateResourceTraitEffect : TraitEffect
	{
		/// <summary>
		/// Range is 1 to 10000, before any modifier is applied.
		/// </summary>
		[SerializeField, Range(1, 10000)]
		private int resourceAmount = 1;
		[SerializeField]
		private Resource.Resource targetResource;
		[SerializeField, Tooltip("Global modifier is located in Resource scriptable object")]
		private RunGlobalOrLocalDifficultyModifier difficultyModifier;

		public override string EffectDescLocalised
		{
			get
			{
				return GetLoca();
			}
		}
		public override string Id => Constants.Id;
		public int ResourceAmountWithModifier
		{
			get
			{
				// Without a local modifier the raw amount is used, and the global modifier is
				// skipped as well.
				if(difficultyModifier != null)
				{
					// The result is rounded to the nearest integer, so a modified 12.6 becomes 13.
					return Mathf.RoundToInt(difficultyModifier.GetModifiedValue(resourceAmount, GetGlobalDifficultyModifierFormula()));
				}
				else
				{
					return resourceAmount;
				}
			}
		}

		protected override bool CanDisableInstantEffect => false;

		public override void Copy(TraitEffect traitEffectToCopy)
		{
			GenerateResourceTraitEffect traitEffect = traitEffectToCopy as GenerateResourceTraitEffect;
			base.Copy(traitEffect);

			targetResource = traitEffect.targetResource;
			resourceAmount = traitEffect.resourceAmount;
			difficultyModifier = traitEffect.difficultyModifier;
		}

		public override TraitEffect CreateInstance()
		{
			return new GenerateResourceTraitEffect();
		}

		public override void DisableEffect()
		{
			base.DisableEffect();

			// Mirrors the subscription made in EnableEffect, which only happens while the resource
			// is not produced.
			if (!TownManager.Instance.ResourcesOwner.HasResourceProduced(targetResource.Id))
			{
				TownManager.Instance.ResourcesOwner.GetResourceById(targetResource.Id).OnProducedChanged -= RefreshResourceProducedChange;
			}

			// Reports int.MinValue as this effect's Traits production for the resource.
			TownManager.Instance.ResourcesOwner.GetResourceById(targetResource.Id).ChangeProduction(this, ResourceProduction.ResourceProductionType.Traits, int.MinValue);
		}

		public override void EnableEffect()
		{
			base.EnableEffect();

			if (!TownManager.Instance.ResourcesOwner.HasResourceProduced(targetResource.Id))
			{
				TownManager.Instance.ResourcesOwner.GetResourceById(targetResource.Id).OnProducedChanged += RefreshResourceProducedChange;
			}
			else
			{
				TownManager.Instance.ResourcesOwner.GetResourceById(targetResource.Id).ChangeProduction(this, ResourceProduction.ResourceProductionType.Traits, GetResourceProduction(ResourceAmountWithModifier));
			}
		}

		public override void TriggerEffect()
		{
			if (!TownManager.Instance.ResourcesOwner.HasResourceProduced(targetResource.Id))
			{
				// Nothing is granted before the resource is produced; the skip is logged with the
				// trait id.
				TownManager.Instance.ResourcesOwner.Log("Cancel GenerateResourceTraitEffect for trait: " + Trait.Id + ", 'cause the resource is not produced yet.");
				return;
			}
			TownManager.Instance.ResourcesOwner.IncreaseResource(targetResource.Id, ResourceAmountWithModifier);
			TownManager.Instance.ResourcesOwner.Log(string.Format("GenerateResourceTraitEffect, {0}, amount: {1} by trait: {2}, villager: {3}, inTown: {4}", targetResource.Id, ResourceAmountWithModifier, Trait.Id, Trait.TraitsOwner.Villager.Id, Trait.TraitsOwner.Villager.IsInTown));
		}

		private void RefreshResourceProducedChange(bool state)
		{
			// Ignores a change to not-produced, and keeps listening while the villager is out of
			// town.
			if(state && Trait.TraitsOwner.Villager.IsInTown)
			{
				TownManager.Instance.ResourcesOwner.GetResourceById(targetResource.Id).OnProducedChanged -= RefreshResourceProducedChange;
				TownManager.Instance.ResourcesOwner.GetResourceById(targetResource.Id).ChangeProduction(this, ResourceProduction.ResourceProductionType.Traits, GetResourceProduction(ResourceAmountWithModifier));
			}
		}

		private string GetLoca()
		{
			var sbName = new System.Text.StringBuilder();
			// Builds a sprite tag named after the resource id, followed by a non-breaking space
			// and the localized resource name.
			sbName.AppendFormat("<sprite name=\"{0}\">", targetResource.Id).AppendUnbreakableSpace().AppendLocalised(targetResource.NameLocaKey);
			
			// Uses the modified amount, so difficulty changes show in the text.
			return TPLib.Localization.Localizer.Format(EffectDescLocaKey, sbName.ToString(), ResourceAmountWithModifier.ShowAsBonus()) + base.EffectDescLocalised;
		}
		
		private RunDifficultyModifierFormula GetGlobalDifficultyModifierFormula()
		{
			RunDifficultyModifier globalResourceProductionModifier = null;
			if(targetResource != null)
			{
				globalResourceProductionModifier = targetResource.ProductionDifficultyModifier;
			}

			// The global formula applies only when the local modifier allows it and the resource
			// has an active production modifier; otherwise null is passed on.
			if(!difficultyModifier.DontApplyGlobalDifficultyModifier && globalResourceProductionModifier != null && globalResourceProductionModifier.HasActiveModifier)
			{
				return globalResourceProductionModifier.GetDifficultyModifierFormula();
			}
			return null;
		}

		public static class Constants
		{
			public const string Id = "GenerateResource";
		}
	}
}
