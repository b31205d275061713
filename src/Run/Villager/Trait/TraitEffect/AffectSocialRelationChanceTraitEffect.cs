/*
 * Shifts a villager's chance of forming one kind of social relation, chosen by socialRelationType.
 * Triggering adds socialRelationBonus to the matching passive-bonus field, and disabling subtracts
 * it. The description key gets a _Lust, _Romance or _Friendship suffix from the same type, so
 * localisation needs one entry per type. Copy must carry both the amount and the type, because
 * disable relies on the type to undo the right field.
 */
using System;
using Framework;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
	[Serializable]
	public class AffectSocialRelationChanceTraitEffect : TraitEffect
	{
		/// <summary>
		/// Range is -10 to 10; StylizedValue shows it as a bonus percentage.
		/// </summary>
		[SerializeField, Range(-10, 10)] private float socialRelationBonus = 0;
		[SerializeField] private EnumCategory socialRelationType = EnumCategory.Friendship;

		/// <summary>
		/// Any value other than Lust or Romance falls back to the _Friendship suffix.
		/// </summary>
		public override string EffectDescLocalised => TPLib.Localization.Localizer.Get(EffectDescLocaKey + (socialRelationType == EnumCategory.Lust ? Constants.Lust : (socialRelationType == EnumCategory.Romance ? Constants.Romance : Constants.Friendship) ));
		public override string StylizedValue {
			get => SocialRelationBonus.ShowAsBonusPercentage();
		}
		public override string Id => Constants.Id;
		protected override bool CanDisableInstantEffect => true;
		protected override bool ForceInstant => true;

		public float SocialRelationBonus => socialRelationBonus;

		public override void Copy(TraitEffect traitEffectToCopy)
		{
			AffectSocialRelationChanceTraitEffect traitEffect = traitEffectToCopy as AffectSocialRelationChanceTraitEffect;
			base.Copy(traitEffect);

			socialRelationBonus = traitEffect.socialRelationBonus;
			socialRelationType = traitEffect.socialRelationType;
		}

		public override TraitEffect CreateInstance()
		{
			return new AffectSocialRelationChanceTraitEffect();
		}

		public override void TriggerEffect()
		{
			// A value outside the three enum members matches no case and changes nothing.
			switch(socialRelationType)
			{
				case EnumCategory.Friendship:
				{
					Trait.TraitsOwner.Villager.PassiveBonus.SocialRelationFriendshipBonus += socialRelationBonus;
					break;
				}
				case EnumCategory.Romance:
				{
					Trait.TraitsOwner.Villager.PassiveBonus.SocialRelationRomanceBonus += socialRelationBonus;
					break;
				}
				case EnumCategory.Lust:
				{
					Trait.TraitsOwner.Villager.PassiveBonus.SocialRelationLustBonus += socialRelationBonus;
					break;
				}
			}
		}

		protected override void DisableInstantEffect()
		{
			base.DisableInstantEffect();

			// Uses the same switch as TriggerEffect, so the subtraction lands on the field that
			// was raised.
			switch (socialRelationType)
			{
				case EnumCategory.Friendship:
				{
					Trait.TraitsOwner.Villager.PassiveBonus.SocialRelationFriendshipBonus -= socialRelationBonus;
					break;
				}
				case EnumCategory.Romance:
				{
					Trait.TraitsOwner.Villager.PassiveBonus.SocialRelationRomanceBonus -= socialRelationBonus;
					break;
				}
				case EnumCategory.Lust:
				{
					Trait.TraitsOwner.Villager.PassiveBonus.SocialRelationLustBonus -= socialRelationBonus;
					break;
				}
			}
		}
		public enum EnumCategory
		{
			Friendship,
			Romance,
			Lust
		}

		public class Constants
		{
			public const string Id = "AffectSocialRelationChance";

			public const string Lust = "_Lust";
			public const string Romance = "_Romance";
			public const string Friendship = "_Friendship";
		}
	}
}
