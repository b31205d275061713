/*
 * Adds a fixed encounter bonus to the owning villager's passive bonus when triggered, and
 * subtracts the same amount when the instant effect is disabled, so a trigger followed by a
 * disable leaves the total unchanged. ForceInstant and CanDisableInstantEffect are both true. Copy
 * carries the bonus over onto a fresh instance from CreateInstance.
 */
using System;
using Framework;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
	[Serializable]
	public class AffectEncounterChanceTraitEffect : TraitEffect
	{
		/// <summary>
		/// Inspector range is -10 to 10; StylizedValue shows it as a bonus percentage.
		/// </summary>
		[SerializeField, Range(-10, 10)] private float encounterBonus = 0;

		public override string EffectDescLocalised
		{
			get
			{
				return TPLib.Localization.Localizer.Get(EffectDescLocaKey);
			}
		}
		public override string StylizedValue {
			get => EncounterBonus.ShowAsBonusPercentage();
		}
		public override string Id => Constants.Id;
		protected override bool CanDisableInstantEffect => true;
		public float EncounterBonus => encounterBonus;

		protected override bool ForceInstant => true;

		public override void Copy(TraitEffect traitEffectToCopy)
		{
			AffectEncounterChanceTraitEffect traitEffect = traitEffectToCopy as AffectEncounterChanceTraitEffect;
			base.Copy(traitEffect);

			encounterBonus = traitEffect.encounterBonus;
		}

		public override TraitEffect CreateInstance()
		{
			return new AffectEncounterChanceTraitEffect();
		}

		public override void TriggerEffect()
		{
			Trait.TraitsOwner.Villager.PassiveBonus.EncounterBonus += encounterBonus;
		}

		protected override void DisableInstantEffect()
		{
			base.DisableInstantEffect();

			Trait.TraitsOwner.Villager.PassiveBonus.EncounterBonus -= encounterBonus;
		}

		public class Constants
		{
			public const string Id = "AffectEncounterChance";
		}
	}
}
