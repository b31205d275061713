/*
 * Holds the serialized trading cooldown values and chooses which one applies. There is a fixed
 * first cooldown, and a fixed value once the trader building is built. Otherwise a formula result
 * is used, floored to an int. Init must run on the formula before GetCooldownValue evaluates it.
 */
using System;
using Kingdom.Application.Formula;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Neighbourhood
{
	[Serializable]
	public class NeighbourTradingCooldownSetting
	{
		[SerializeField] private int firstCooldown = 365;
		[SerializeField] private int coolDownAfterTrader = 90;
		[SerializeField, Header("New Trading proposal timer setting")]
		private int newTradingProposalTimer = 30;

		[SerializeField]
		private Formula cooldownFormula;

		public void Init()
		{
			this.cooldownFormula.Init();
		}

		public int GetFirstCooldownValue()
		{
			return this.firstCooldown;
		}

		public int GetCooldownValue()
		{
			if (TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingSettings.TraderBuilding.IsBuilt)
			{
				return this.coolDownAfterTrader;
			}

			// Runs FindTradingParameters on the expression before its Value is read. The result is
			// floored toward negative infinity, so 12.9 gives 12 and -0.5 gives -1.
			FormulaManager.FindTradingParameters(this.cooldownFormula.Expression);
			return Mathf.FloorToInt((float)this.cooldownFormula.Expression.Value);
		}

		public int GetNewTradingProposalTimer()
		{
			return this.newTradingProposalTimer;
		}
	}
}
