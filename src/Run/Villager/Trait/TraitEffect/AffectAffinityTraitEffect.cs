/*
 * Adds or removes a passive affinity bonus on the trait owner's villager. TriggerEffect and
 * DisableInstantEffect both rebuild the target key through GetTarget first. Adding and removing
 * therefore use the same key and the same amount. The key is the target's name, and for a partner
 * relation it also carries the other villager's id.
 */
using Framework;
using System;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
    [Serializable]
	public class AffectAffinityTraitEffect : TraitEffect
	{
		public static class Constants
		{
			public const string Id = "AffectAffinity";
		}

		public override string Id => "AffectAffinity";

		public override string EffectDescLocalised => Localizer.Format(EffectDescLocaKey + "_" + affinityTarget.ToString()) + base.EffectDescLocalised;
		public override string StylizedValue => AffinityBonusAmount.ShowAsBonusPercentage();
		public override bool IsDatingRelated => true;
		protected override bool CanDisableInstantEffect => true;
		protected override bool ForceInstant => true;

		/// <summary>
		/// Signed fraction between -1 and 1 that is passed as the bonus amount; the tooltip reads
		/// -0.25 as -25%.
		/// </summary>
		[SerializeField, Range(-1, 1), Tooltip("ex : -0.25f = -25%")]
		private float affinityBonusAmount;
		[SerializeField]
		private AffinityTarget affinityTarget;

		public float AffinityBonusAmount => affinityBonusAmount;

		/// <summary>
		/// Key handed to PassiveBonus; set by GetTarget right before each add or remove.
		/// </summary>
		private string target;
		public override void Copy(TraitEffect traitEffectToCopy)
		{
			AffectAffinityTraitEffect affectAffinity = traitEffectToCopy as AffectAffinityTraitEffect;
			base.Copy(affectAffinity);

			this.affinityBonusAmount = affectAffinity.affinityBonusAmount;
			this.affinityTarget = affectAffinity.affinityTarget;
		}

		public override TraitEffect CreateInstance()
		{
			return new AffectAffinityTraitEffect();
		}

		public override void TriggerEffect()
		{
			GetTarget();

			Trait.TraitsOwner.Villager.PassiveBonus.AddAffinityBonus(target, affinityBonusAmount);
		}

        protected override void DisableInstantEffect()
        {
			base.DisableInstantEffect();

			GetTarget();

			Trait.TraitsOwner.Villager.PassiveBonus.TryRemoveAffinityBonus(target, affinityBonusAmount);
		}

		private void GetTarget()
		{
			if (affinityTarget == AffinityTarget.PartnerRelation)
			{
				if (Trait is RelationTrait)
				{
					// Example: PartnerRelation on a RelationTrait whose other villager id is v7
					// gives the key PartnerRelation_v7, so bonuses tied to different partners use
					// different keys.
					target = affinityTarget.ToString() + "_" + (Trait as RelationTrait).OtherVillagerId;
				}
				else
				{
					// In this case target is not assigned here, and the caller goes on with
					// whatever key it already held.
					Trait.TraitsOwner.LogError("AffectAffinityTraitEffect with target PartnerRelation is not on a RelationTrait");
				}
			}
			else
			{
				target = affinityTarget.ToString();
			}
		}
	}
}
