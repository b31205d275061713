/*
 * Adds xpBonusAmount to the villager's citizen XP bonus through ModifyXPBonus when triggered, and
 * passes the negated amount on disable to undo the change. The effect is forced instant and can be
 * disabled.
 */
using System;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
	[Serializable]
	public class CitizenXPBoostTraitEffect : TraitEffect
	{
		/// <summary>
		/// Stored as a fraction; no inspector range limits it.
		/// </summary>
		[SerializeField] private float xpBonusAmount;

		public override string EffectDescLocalised
		{
			get
			{
				return TPLib.Localization.Localizer.Get(EffectDescLocaKey) + base.EffectDescLocalised;
			}
		}
		/// <summary>
		/// The "###%" format multiplies by 100 and forces no digits, so 0.25 shows as 25% and 0
		/// shows only the percent sign.
		/// </summary>
		public override string StylizedValue => xpBonusAmount.ToString("###%");
		public override string Id => Constants.Id;
		protected override bool CanDisableInstantEffect => true;
		protected override bool ForceInstant => true;
		public float XpBonusAmount => xpBonusAmount;
		public override void Copy(TraitEffect traitEffectToCopy)
		{
			CitizenXPBoostTraitEffect traitEffect = traitEffectToCopy as CitizenXPBoostTraitEffect;
			base.Copy(traitEffect);

			xpBonusAmount = traitEffect.xpBonusAmount;
		}

		public override TraitEffect CreateInstance()
		{
			return new CitizenXPBoostTraitEffect();
		}

		public override void TriggerEffect()
		{
			Trait.TraitsOwner.Villager.Citizen.ModifyXPBonus(xpBonusAmount);
		}

		protected override void DisableInstantEffect()
		{
			base.DisableInstantEffect();
			Trait.TraitsOwner.Villager.Citizen.ModifyXPBonus(-xpBonusAmount);
		}

		public static class Constants
		{
			public const string Id = "CitizenXPBoost";
		}
	}
}
