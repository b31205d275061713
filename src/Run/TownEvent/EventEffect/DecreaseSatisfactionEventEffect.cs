/*
 * Lowers the satisfaction of one villager class at the castle by a fixed amount, but only once the
 * castle is built. The description shows the amount, the class name and the class's current value
 * over its boundary.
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
	public class DecreaseSatisfactionEventEffect : Kingdom.Run.TownEvent.EventEffect.EventEffect
	{
		[SerializeField]
		[Range(0, 1000)]
		private int valueToRemove = 10;
		[SerializeField]
		private Villager.Class.Class classToTarget;


		/// <summary>
		/// The third argument reads the class satisfaction's current value and boundary and renders
		/// them as "current/boundary", for example "40/100".
		/// </summary>
		public override string DescriptionLoca => Localizer.Format(DescriptionKey, valueToRemove,
			Localizer.Get(classToTarget.NameLocaKey),
			$"{TownManager.Instance.BuildingOwner.Castle.CastleSatisfaction.ClassesSatisfaction[classToTarget.Id].CurrentValue}/{TownManager.Instance.BuildingOwner.Castle.CastleSatisfaction.ClassesSatisfaction[classToTarget.Id].Boundary}");

		public override void Copy(Kingdom.Run.TownEvent.EventEffect.EventEffect effectToCopy)
		{
			DecreaseSatisfactionEventEffect decreaseSatisfactionEventEffect =
				(DecreaseSatisfactionEventEffect) effectToCopy;
			this.classToTarget = decreaseSatisfactionEventEffect.classToTarget;
			this.valueToRemove = decreaseSatisfactionEventEffect.valueToRemove;
		}

		public override Kingdom.Run.TownEvent.EventEffect.EventEffect CreateInstance() =>
			new DecreaseSatisfactionEventEffect();

		public override void Init() { }

		public override void TriggerEffect()
		{
			// Before the castle is built the effect does nothing and logs nothing.
			if (TownManager.Instance.BuildingOwner.Castle.IsBuilt)
			{
				TownManager.Instance.BuildingOwner.Castle.CastleSatisfaction.ClassesSatisfaction[classToTarget.Id]
					.DecreaseValue(valueToRemove);
			}
		}
	}
}
