/*
 * Changes how long a trait lasts on the villager in the event's target slot. The configured
 * duration type selects one of three changes: permanent, a number of days, or until an age step.
 * The change applies only if the villager already has the trait; otherwise the effect does
 * nothing. The description shows the duration type's enum name and the trait's localized name.
 */
using System;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Identity;
using UnityEngine;
using Kingdom.Application.Localisation;
using TPLib;
using Sirenix.OdinInspector;
using Kingdom.Run.Villager.Trait;
using TPLib.Localization;

namespace Kingdom.Run.TownEvent.EventEffect
{
	[Serializable]
	public class ChangeTraitDurationEventEffect : ActorTargetEventEffect
	{
		[SerializeField]
		private Trait trait;
		[SerializeField]
		private Trait.EnumDurationType typeDuration;
		/// <summary>
		/// Read only when typeDuration is Day.
		/// </summary>
		[SerializeField]
		[Range(0, 10000)]
		private int daysDuration = 100;

		/// <summary>
		/// Read only when typeDuration is Age.
		/// </summary>
		[SerializeField]
		private AgeStepId ageDuration;

		public override string DescriptionLoca =>
			Localizer.Format(DescriptionKey, typeDuration.ToString(),
				Localizer.Get(trait.NameLocaKey));

		public override void Copy(Kingdom.Run.TownEvent.EventEffect.EventEffect effectToCopy)
		{
			base.Copy(effectToCopy);
			ChangeTraitDurationEventEffect changeTraitDurationEventEffect =
				(ChangeTraitDurationEventEffect) effectToCopy;
			this.trait = changeTraitDurationEventEffect.trait;
			this.typeDuration = changeTraitDurationEventEffect.typeDuration;
			this.daysDuration = changeTraitDurationEventEffect.daysDuration;
			this.ageDuration = changeTraitDurationEventEffect.ageDuration;
		}

		public override Kingdom.Run.TownEvent.EventEffect.EventEffect CreateInstance() =>
			new ChangeTraitDurationEventEffect();

		public override void TriggerEffect()
		{
			base.TriggerEffect();
			// An empty target slot logs an error and stops the effect.
			if (TargetSlot.Villager == null)
			{
				TownManager.Instance.EventOwner.LogError(
					$"The {nameof(ChangeTraitDurationEventEffect)} was canceled because the target slot {ActorTargetId} is empty. Was the event force triggered?");
				return;
			}

			// A villager without the trait is left unchanged, with no log.
			if (TargetSlot.Villager.TraitsOwner.HasTrait(trait.Id))
			{
				// This local shadows the field, so this.trait.Id refers to the configured trait.
				// The local is the villager's own trait instance, and that instance is what gets
				// modified.
				Trait trait = TargetSlot.Villager.TraitsOwner.GetTrait(this.trait.Id);

				// The switch has no default branch, so any other enum value leaves the duration
				// unchanged.
				switch (typeDuration)
				{
					case Trait.EnumDurationType.None:
						trait.ChangeDurationToPermanent(true);

						break;
					case Trait.EnumDurationType.Day:
						trait.ChangeDurationToDay(daysDuration, true);

						break;
					case Trait.EnumDurationType.Age:
						trait.ChangeDurationToAge(ageDuration, true);

						break;
				}
			}
		}
	}
}
