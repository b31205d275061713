/*
 * Sets the affection a date starts with by registering this effect in the villager's
 * DateStartingAffectionEffects. When the owner is a RelationTrait and
 * onlyAffectRelationshipPartner is set, the registration is keyed by the partner's id. Otherwise
 * it is keyed by an empty string, which per the field's tooltip stands for dates with any
 * villager. TriggerEffect and DisableInstantEffect evaluate the same condition, so the removal
 * uses the key the addition used. The effect is non-stackable, dating-related and forced instant.
 */
using System;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
	[Serializable]
	public class DateStartingAffectionTraitEffect : TraitEffect
	{
		[SerializeField, Tooltip("If true, will only be applied with the villager of this relationship trait, if false, will be applied with any villager")]
		private bool onlyAffectRelationshipPartner = true;
		[SerializeField]
		private float startingAffectionAmount = 0.25f;

		/// <summary>
		/// The suffix is added only for a RelationTrait owner with the flag on.
		/// </summary>
		public override string EffectDescLocaKey => OnlyAffectRelationshipPartner ? base.EffectDescLocaKey + Constants.OnlyAffectRelationPartnerSuffix : base.EffectDescLocaKey;
		public override string EffectDescLocalised
		{
			get
			{
				if(Trait != null)
				{
					if(Trait is RelationTrait relationTrait && onlyAffectRelationshipPartner)
					{
						// Looks up the partner among living villagers using the relation trait's
						// OtherVillagerId.
						Villager villagerPartner = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Find(aVillager => aVillager.Id == relationTrait.OtherVillagerId);

						// The localized string is formatted a second time, with the partner
						// villager as context.
						return TPSingleton<TextFormattingManager>.Instance.Format(Localizer.Format(EffectDescLocaKey, startingAffectionAmount), villagerPartner);
					}
				}
				// Covers a missing trait, a non-relation trait or the flag being off; a null
				// result from Localizer becomes an empty string.
				return Localizer.Format(EffectDescLocaKey, startingAffectionAmount) ?? "";
			}
		}
		public override string Id => Constants.Id;
		public override bool IsDatingRelated => true;
		public override bool IsStackable => false;
		public bool OnlyAffectRelationshipPartner => (Trait is RelationTrait) && onlyAffectRelationshipPartner;
		public string OtherVillagerId { get; protected set; }
		public float StartingAffectionAmount => startingAffectionAmount;

		protected override bool CanDisableInstantEffect => true;
		protected override bool ForceInstant => true;

		public override void Copy(TraitEffect traitEffectToCopy)
		{
			DateStartingAffectionTraitEffect traitEffect = traitEffectToCopy as DateStartingAffectionTraitEffect;
			base.Copy(traitEffect);

			startingAffectionAmount = traitEffect.startingAffectionAmount;
			onlyAffectRelationshipPartner = traitEffect.onlyAffectRelationshipPartner;
		}

		public override TraitEffect CreateInstance()
		{
			return new DateStartingAffectionTraitEffect();
		}

		public override void Init()
		{
			if (Trait != null)
			{
				if(Trait is RelationTrait relationTrait)
				{
					// Stores the partner id on the effect; it stays unset when the trait is not a
					// RelationTrait.
					OtherVillagerId = relationTrait.OtherVillagerId;
				}
			}
			base.Init();
		}

		public override void TriggerEffect()
		{
			if(OnlyAffectRelationshipPartner)
			{
				if(Trait is RelationTrait relationTrait)
				{
					Trait.TraitsOwner.Villager.PassiveBonus.DateStartingAffectionEffects.AddEffect(this, relationTrait.OtherVillagerId);
				}
			}
			else
			{
				Trait.TraitsOwner.Villager.PassiveBonus.DateStartingAffectionEffects.AddEffect(this, string.Empty);
			}
		}

		protected override void DisableInstantEffect()
		{
			base.DisableInstantEffect();

			if (OnlyAffectRelationshipPartner)
			{
				if (Trait is RelationTrait relationTrait)
				{
					Trait.TraitsOwner.Villager.PassiveBonus.DateStartingAffectionEffects.RemoveEffect(this, relationTrait.OtherVillagerId);
				}
			}
			else
			{
				Trait.TraitsOwner.Villager.PassiveBonus.DateStartingAffectionEffects.RemoveEffect(this, string.Empty);
			}
		}

		public static class Constants
		{
			public const string Id = "DateStartingAffection";
			public const string OnlyAffectRelationPartnerSuffix = "_OnlyRelationPartner";
		}
	}
}
