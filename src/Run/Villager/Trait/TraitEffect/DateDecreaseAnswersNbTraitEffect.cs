/*
 * Limits the number of answers offered on dates by registering this effect in the villager's
 * DateAnswersNbEffects. When the owner is a RelationTrait and onlyAffectRelationshipPartner is
 * set, the entry is keyed by the partner's id. Otherwise it is keyed by an empty string, which per
 * the field's tooltip means any villager. The same test picks the description key suffix and
 * whether the text is formatted with the partner. Disable removes the entry under the same key it
 * was added with. The effect is non-stackable, dating-related and forced instant.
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
	public class DateDecreaseAnswersNbTraitEffect : TraitEffect
	{
		[SerializeField, Tooltip("If true, will only be applied with the villager of this relationship trait, if false, will be applied with any villager")]
		private bool onlyAffectRelationshipPartner = true;
		[SerializeField]
		private int maximumAnswersNb = 2;

		/// <summary>
		/// The _OnlyRelationPartner suffix is used only when the trait is a RelationTrait and the
		/// flag is set.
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
						// Searches only living villagers for the partner's id.
						Villager villagerPartner = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Find(aVillager => aVillager.Id == relationTrait.OtherVillagerId);

						return TPSingleton<TextFormattingManager>.Instance.Format(Localizer.Format(EffectDescLocaKey, maximumAnswersNb), villagerPartner);
					}
				}
				// Used when there is no trait, when the trait is not a RelationTrait, or when the
				// flag is off; a null result becomes an empty string.
				return Localizer.Format(EffectDescLocaKey, maximumAnswersNb) ?? "";
			}
		}
		public override string Id => Constants.Id;
		public override bool IsDatingRelated => true;
		public override bool IsStackable => false;
		public int MaximumAnswersNb => maximumAnswersNb;
		/// <summary>
		/// Both conditions are needed; a serialized true on a non-relation trait still reads as
		/// false here.
		/// </summary>
		public bool OnlyAffectRelationshipPartner => (Trait is RelationTrait) && onlyAffectRelationshipPartner;
		public string OtherVillagerId { get; protected set; }

		protected override bool CanDisableInstantEffect => true;
		protected override bool ForceInstant => true;

		public override void Copy(TraitEffect traitEffectToCopy)
		{
			DateDecreaseAnswersNbTraitEffect traitEffect = traitEffectToCopy as DateDecreaseAnswersNbTraitEffect;
			base.Copy(traitEffect);

			maximumAnswersNb = traitEffect.maximumAnswersNb;
			onlyAffectRelationshipPartner = traitEffect.onlyAffectRelationshipPartner;
		}

		public override TraitEffect CreateInstance()
		{
			return new DateDecreaseAnswersNbTraitEffect();
		}

		public override void Init()
		{
			if (Trait != null)
			{
				if(Trait is RelationTrait relationTrait)
				{
					// Caches the partner id before base initialisation; it stays unset for other
					// trait types.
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
					Trait.TraitsOwner.Villager.PassiveBonus.DateAnswersNbEffects.AddEffect(this, relationTrait.OtherVillagerId);
				}
			}
			else
			{
				Trait.TraitsOwner.Villager.PassiveBonus.DateAnswersNbEffects.AddEffect(this, string.Empty);
			}
		}

		protected override void DisableInstantEffect()
		{
			base.DisableInstantEffect();

			if (OnlyAffectRelationshipPartner)
			{
				if (Trait is RelationTrait relationTrait)
				{
					Trait.TraitsOwner.Villager.PassiveBonus.DateAnswersNbEffects.RemoveEffect(this, relationTrait.OtherVillagerId);
				}
			}
			else
			{
				Trait.TraitsOwner.Villager.PassiveBonus.DateAnswersNbEffects.RemoveEffect(this, string.Empty);
			}
		}

		public static class Constants
		{
			public const string Id = "DateDecreaseAnswersNb";
			public const string OnlyAffectRelationPartnerSuffix = "_OnlyRelationPartner";
		}
	}
}
