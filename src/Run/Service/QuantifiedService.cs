/*
 * Pairs a service with a signed amount and works out that amount after difficulty modifiers. The
 * sign of the amount picks the service's consumption or production global modifier, and the local
 * modifier decides whether that global formula is passed in or null.
 */
using System;

using Kingdom.Application.RunSettings;

using UnityEngine;

namespace Kingdom.Run.Service
{
	[System.Serializable]
	public class QuantifiedService
	{
		[SerializeField, Range(-100, 100)]
		private float serviceAmount = 1f;
		[SerializeField]
		private Service service;
		[SerializeField, Tooltip("Global modifier is located in Service scriptable object")]
		private RunGlobalOrLocalDifficultyModifier difficultyModifier;

		public Service Service
		{
			get
			{
				return service;
			}
		}

		public float ServiceAmountWithModifier
		{
			get
			{
				// Without a local modifier the raw amount is returned and no global modifier
				// applies, even if the service has an active one.
				if(difficultyModifier != null)
				{
					return difficultyModifier.GetModifiedValue(serviceAmount, GetGlobalDifficultyModifierFormula());
				}

				return serviceAmount;
			}
		}

		public RunDifficultyModifierFormula GetGlobalDifficultyModifierFormula()
		{
			RunDifficultyModifier globalDifficultyModifier;

			// Zero counts as production: only strictly negative amounts use the consumption
			// modifier.
			if(serviceAmount < 0)
			{
				globalDifficultyModifier = service.ConsumptionDifficultyModifier;
			}
			else
			{
				globalDifficultyModifier = service.ProductionDifficultyModifier;
			}

			// difficultyModifier is read here without a null check, so it must be set before this
			// is called, as ServiceAmountWithModifier ensures.
			if(!difficultyModifier.DontApplyGlobalDifficultyModifier && globalDifficultyModifier != null && globalDifficultyModifier.HasActiveModifier)
			{
				return globalDifficultyModifier.GetDifficultyModifierFormula();
			}

			return null;
		}
	}
}
