/*
 * A trait effect that runs on an ExpectBabyTrait. When triggered, it looks up the partner from the
 * trait's stored partner id in the town's villager history. It then registers a new child for the
 * owner and that partner through the family code. Last, it gives each parent the configured
 * young-parent trait if they lack it. Copy carries the configured trait over when the effect is
 * cloned.
 */
using Kingdom.Run.Family;
using System;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
	[Serializable]
	public class AdoptTraitEffect : TraitEffect
	{
		public override string EffectDescLocalised => Localizer.Format(base.EffectDescLocaKey, RemainingDays) ?? "";

		public static class Constants
		{
			public const string Id = "Adopt";
		}

		public override string Id => "Adopt";

		protected override bool CanDisableInstantEffect => false;

		[SerializeField]
		private Trait youngParentTrait;

		private ExpectBabyTrait ExpectBabyTrait => Trait as ExpectBabyTrait;

		public override void Copy(TraitEffect traitEffectToCopy)
		{
			AdoptTraitEffect adoptTraitEffect = traitEffectToCopy as AdoptTraitEffect;
			base.Copy(adoptTraitEffect);

			youngParentTrait = adoptTraitEffect.youngParentTrait;
		}

		public override TraitEffect CreateInstance()
		{
			return new AdoptTraitEffect();
		}

		public override void Init()
		{
			base.Init();
			Trait.CanDisplayDaysDuration = false;
		}

		public override void TriggerEffect()
		{
			// An empty partner id skips the history search and leaves the partner null.
			Villager anotherParent = ExpectBabyTrait.PartnerId != string.Empty ? TPSingleton<Run.Town.TownManager>.Instance.VillagerOwner.VillagersHistory.Find((villager) => { return villager.Id == ExpectBabyTrait.PartnerId; }) : null;
			// Without a partner, no child is created and neither parent gets the young-parent
			// trait.
			if (anotherParent == null) 
			{
				Trait.TraitsOwner.LogWarning("Can't find any partner for the new child of " + Trait.TraitsOwner.Villager.Id + ". Was the trait force added?");
				return;
			}

			Family.Family.WelcomeNewChild(Trait.TraitsOwner.Villager, anotherParent, true);


			// The HasTrait checks stop a parent who already has the young-parent trait from being
			// given it twice.
			if (!Trait.TraitsOwner.HasTrait(youngParentTrait.Id))
			{
				Trait.TraitsOwner.AddTraits(new Trait[] { youngParentTrait }, false, false, false, true);
			}

			if (anotherParent != null && !anotherParent.TraitsOwner.HasTrait(youngParentTrait.Id))
			{
				anotherParent.TraitsOwner.AddTraits(new Trait[] { youngParentTrait }, false, false, false, true);
			}
		}
	}
}
