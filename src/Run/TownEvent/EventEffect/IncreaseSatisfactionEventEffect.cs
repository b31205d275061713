/*
 * Raises the satisfaction of one villager class at the castle by a fixed amount, but only once the
 * castle is built. The description shows the amount, the class's localized name and the class's
 * current value over its boundary.
 */
using System;
using Framework;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using UnityEngine;
using Kingdom.Application.Localisation;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Localization;

namespace Kingdom.Run.TownEvent.EventEffect
{
	public class IncreaseSatisfactionEventEffect : Kingdom.Run.TownEvent.EventEffect.EventEffect
	{
		[SerializeField]
		[Range(0, 1000)]
		private int valueToAdd = 10;
		[SerializeField]
		private Villager.Class.Class classToTarget;

		/// <summary>
		/// The "current/boundary" text is read live from the castle when the description is
		/// requested, for example "40/100".
		/// </summary>
		public override string DescriptionLoca => Localizer.Format(DescriptionKey, valueToAdd,
			Localizer.Get(classToTarget.NameLocaKey),
			$"{TownManager.Instance.BuildingOwner.Castle.CastleSatisfaction.ClassesSatisfaction[classToTarget.Id].CurrentValue}/{TownManager.Instance.BuildingOwner.Castle.CastleSatisfaction.ClassesSatisfaction[classToTarget.Id].Boundary}");

		public override void Copy(Kingdom.Run.TownEvent.EventEffect.EventEffect effectToCopy)
		{
			IncreaseSatisfactionEventEffect increaseSatisfactionEventEffect =
				(IncreaseSatisfactionEventEffect) effectToCopy;
			this.classToTarget = increaseSatisfactionEventEffect.classToTarget;
			this.valueToAdd = increaseSatisfactionEventEffect.valueToAdd;
		}

		public override Kingdom.Run.TownEvent.EventEffect.EventEffect CreateInstance() =>
			new IncreaseSatisfactionEventEffect();

		public override void Init() { }

		public override void TriggerEffect()
		{
			// Before the castle is built the effect does nothing and logs nothing.
			if (TownManager.Instance.BuildingOwner.Castle.IsBuilt)
			{
				TownManager.Instance.BuildingOwner.Castle.CastleSatisfaction.ClassesSatisfaction[classToTarget.Id]
					.IncreaseValue(valueToAdd);
			}
		}
	}
}
