/*
 * Defines a need as a resource plus a category and two lists of effects, one list for when the
 * need is met and one for when it is not.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Citizen.Need.NeedEffect;
using Sirenix.OdinInspector;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Citizen.Need
{
	[CreateAssetMenu(fileName = "Need 01", menuName = "Kingdom/Need/Need", order = 0)]
	public class Need : SerializedScriptableObject
	{
		public enum NeedCategory
		{
			Vital,
			Convenience,
			Luxury
		}

		[SerializeField]
		private Resource.Resource resourceNeeded;

		[SerializeField]
		private NeedCategory needCategory;

		[SerializeField]
		private NeedEffect.NeedEffect[] satisfiedEffects;

		[SerializeField]
		private NeedEffect.NeedEffect[] unsatisfiedEffects;

		public NeedCategory Category => needCategory;

		public Resource.Resource ResourceNeeded => resourceNeeded;

		public NeedEffect.NeedEffect[] SatisfiedEffects => satisfiedEffects;

		public NeedEffect.NeedEffect[] UnsatisfiedEffects => unsatisfiedEffects;

		/// <summary>
		/// First calls TryChangeProduction with false on every unsatisfied effect, then triggers
		/// each satisfied effect and calls it with true. TriggerUnsatisfiedEffects does the same
		/// with the two lists swapped, and a null list is skipped.
		/// </summary>
		public void TriggerSatisfiedEffects(Villager owner, QuantifiedNeed need)
		{
			if (unsatisfiedEffects != null)
			{
				for (var i = 0; i < unsatisfiedEffects.Length; i++)
					unsatisfiedEffects[i].TryChangeProduction(need, false);
			}

			if (satisfiedEffects == null)
				return;

			for (var i = 0; i < satisfiedEffects.Length; i++)
			{
				satisfiedEffects[i].TriggerEffect(owner);
				satisfiedEffects[i].TryChangeProduction(need, true);
			}
		}

		public void TriggerUnsatisfiedEffects(Villager owner, QuantifiedNeed need)
		{
			if (satisfiedEffects != null)
			{
				for (var i = 0; i < satisfiedEffects.Length; i++)
					satisfiedEffects[i].TryChangeProduction(need, false);
			}

			if (unsatisfiedEffects == null)
				return;

			for (var i = 0; i < unsatisfiedEffects.Length; i++)
			{
				unsatisfiedEffects[i].TriggerEffect(owner);
				unsatisfiedEffects[i].TryChangeProduction(need, true);
			}
		}
	}
}
