/*
 * Raises or lowers a villager's production speed, for one work or for all works, by adding
 * prodBonusAmount into one of two bonus dictionaries on the villager's passive bonus.
 * Relation-category traits write into RelationProdSpeedBonus and all others into ProdSpeedBonus.
 * Both use a target key that GetTarget recomputes before each trigger and each disable. Disabling
 * subtracts the same amount from the same entry, so the two calls must stay paired.
 */
using System;
using Framework;
using Kingdom.Run.Villager.Work;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
	[Serializable]
	public class AffectProdTraitEffect : TraitEffect
	{
		/// <summary>
		/// Key into the bonus dictionaries; it only holds a valid value after GetTarget has run.
		/// </summary>
		private string target;
		/// <summary>
		/// Range -1 to 5, as a fraction of speed; StylizedValue shows it as a percentage.
		/// </summary>
		[SerializeField, Tooltip("ex : -0.25f = -25%"), Range(-1, 5)] private float prodBonusAmount = 0;
		[SerializeField] private Work.Work affectedWork;

		public override string EffectDescLocalised
		{
			get
			{
				return GetLoca();
			}
		}
		public override string StylizedValue {
			get => prodBonusAmount.ShowAsBonusPercentage();
		}
		public override string Id => Constants.Id;
		protected override bool CanDisableInstantEffect => true;
		protected override bool ForceInstant => true;

		public float ProdBonusAmount => prodBonusAmount;
		public Work.Work AffectedWork => affectedWork;

		public override void Copy(TraitEffect traitEffectToCopy)
		{
			AffectProdTraitEffect traitEffect = traitEffectToCopy as AffectProdTraitEffect;
			base.Copy(traitEffect);

			prodBonusAmount = traitEffect.prodBonusAmount;
			affectedWork = traitEffect.affectedWork;
		}

		public override TraitEffect CreateInstance()
		{
			return new AffectProdTraitEffect();
		}

		public override void TriggerEffect()
		{
			GetTarget();

			if(Trait.GetCategory() == Trait.EnumCategory.Relation)
			{
				// A missing key is seeded with 0 so the += below works on a first trigger.
				if(!Trait.TraitsOwner.Villager.PassiveBonus.RelationProdSpeedBonus.ContainsKey(target))
				{
					Trait.TraitsOwner.Villager.PassiveBonus.RelationProdSpeedBonus.Add(target, 0);
				}

				Trait.TraitsOwner.Villager.PassiveBonus.RelationProdSpeedBonus[target] += prodBonusAmount;
			}
			else
			{
				if(!Trait.TraitsOwner.Villager.PassiveBonus.ProdSpeedBonus.ContainsKey(target))
				{
					Trait.TraitsOwner.Villager.PassiveBonus.ProdSpeedBonus.Add(target, 0);
				}

				Trait.TraitsOwner.Villager.PassiveBonus.ProdSpeedBonus[target] += prodBonusAmount;
			}
		}

		protected override void DisableInstantEffect()
		{
			base.DisableInstantEffect();

			GetTarget();

			if(Trait.GetCategory() == Trait.EnumCategory.Relation)
			{
				// Disabling never creates an entry; a key that is absent here stays absent.
				if(Trait.TraitsOwner.Villager.PassiveBonus.RelationProdSpeedBonus.ContainsKey(target))
				{
					Trait.TraitsOwner.Villager.PassiveBonus.RelationProdSpeedBonus[target] -= prodBonusAmount;
				}
			}
			else if(Trait.TraitsOwner.Villager.PassiveBonus.ProdSpeedBonus.ContainsKey(target))
			{
				Trait.TraitsOwner.Villager.PassiveBonus.ProdSpeedBonus[target] -= prodBonusAmount;
			}
		}

		private string GetLoca()
		{
			// When a work is set, the key gets the _SpecificBuilding suffix and takes the work's
			// localized name, formatted for this villager, as its argument; otherwise the argument
			// is empty. The base description is appended in both cases.
			return TPLib.Localization.Localizer.Format(EffectDescLocaKey + (affectedWork == null ? "" : "_SpecificBuilding") , affectedWork != null ? TPSingleton<Application.Localisation.TextFormattingManager>.Instance.Format(affectedWork.GetLocalizedWorkName(), Trait.TraitsOwner.Villager) : "") + base.EffectDescLocalised;
		}

		private void GetTarget()
		{
			if (affectedWork == null)
			{
				// With no work, the bonus is counted under the shared "All" key.
				target = "All";
			}
			else
			{
				target = affectedWork.Id;
			}
		}

		public static class Constants
		{
			public const string Id = "AffectProd";
		}
	}
}
