/*
 * Gives the villager an affinity bonus toward the villager named by the owning AffinityTrait,
 * stored in AffinitiesOwner.AffinityBonuses under that villager's id. Triggering sets the value
 * rather than adding to it, so repeated triggers leave a single entry equal to affinityBonus.
 * Disabling removes the entry outright.
 */
using System;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
	[Serializable]
	public class AffinityBonusTraitEffect : TraitEffect
	{
		/// <summary>
		/// Range is -1 to 1, with a default of 1.
		/// </summary>
		[SerializeField, Range(-1, 1)] private float affinityBonus = 1;

		public float AffectionBonus => affinityBonus;
		/// <summary>
		/// Null when the owning trait is not an AffinityTrait.
		/// </summary>
		private AffinityTrait AffinityTrait => Trait as AffinityTrait;

		public override string EffectDescLocalised
		{
			get
			{
				// The bonus is shown as a whole percentage, so 0.3 gives 30; the first argument is
				// the other villager's full name.
				return TPLib.Localization.Localizer.Format(EffectDescLocaKey, AffinityTrait.Villager.Identity.FullName, Mathf.RoundToInt(affinityBonus * 100)) ;
			}
		}
		public override string Id => Constants.Id;
		protected override bool CanDisableInstantEffect => true;
		protected override bool ForceInstant => true;

		public override void Copy(TraitEffect traitEffectToCopy)
		{
			AffinityBonusTraitEffect traitEffect = traitEffectToCopy as AffinityBonusTraitEffect;
			base.Copy(traitEffect);

			affinityBonus = traitEffect.affinityBonus;
		}

		public override TraitEffect CreateInstance()
		{
			return new AffinityBonusTraitEffect();
		}

		public override void TriggerEffect()
		{
			if(!Trait.TraitsOwner.Villager.AffinitiesOwner.AffinityBonuses.ContainsKey(AffinityTrait.VillagerId))
			{
				Trait.TraitsOwner.Villager.AffinitiesOwner.AffinityBonuses.Add(AffinityTrait.VillagerId, affinityBonus);
			}
			else
			{
				// Overwrites any value already stored for that villager.
				Trait.TraitsOwner.Villager.AffinitiesOwner.AffinityBonuses[AffinityTrait.VillagerId] = affinityBonus;
			}
		}

		protected override void DisableInstantEffect()
		{
			base.DisableInstantEffect();

			if (Trait.TraitsOwner.Villager.AffinitiesOwner.AffinityBonuses.ContainsKey(AffinityTrait.VillagerId))
			{
				Trait.TraitsOwner.Villager.AffinitiesOwner.AffinityBonuses.Remove(AffinityTrait.VillagerId);
			}
		}

		public static class Constants
		{
			public const string Id = "AffinityBonus";
		}
	}
}
