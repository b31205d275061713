/*
 * Mentoring settings that compute, from a formula, how long a student gauge takes to fill.
 * Building data and the slot villager's stat range bonus are fed into the formula before its value
 * is rounded.
 */
using System;
using Kingdom.Application.Formula;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Building.BuildingProduction;
using UnityEngine;

namespace Kingdom.Run.Building.Mentoring
{
	[Serializable]
	public class BuildingMentoringEffects : MentoringEffects
	{
		[Header("Student Gauge Time Calculation")]
		[SerializeField]
		private Kingdom.Run.Stat.Stat linkedStatRangeBonus;

		[SerializeField]
		private Vector2 statRangeBonus = new Vector2(-1f, 0.33f);

		[SerializeField]
		private Formula timeToProduceFormula;

		[SerializeField]
		private TooltipComputationLinesInterpreter tooltipComputationLinesInterpreter;

		public TooltipComputationLinesInterpreter TooltipComputationLinesInterpreter => tooltipComputationLinesInterpreter;

		public Vector2 StatRangeBonus => statRangeBonus;

		public Kingdom.Run.Stat.Stat LinkedStatRangeBonus => linkedStatRangeBonus;

		/// <summary>
		/// Requires Init to have run first. The stat range bonus is bound only when the slot has a
		/// villager. Mathf.RoundToInt rounds halves to even, so 12.5 gives 12 and 13.5 gives 14.
		/// </summary>
		public int GetFinalTimeToProduce(WorkerSlot workerSlot)
		{
			FormulaManager.FindBuildingDatas(timeToProduceFormula.Expression, workerSlot);
			if (workerSlot.Villager != null)
			{
				FormulaManager.FindStatRangeBonus(timeToProduceFormula.Expression, workerSlot.Villager.StatsOwner, linkedStatRangeBonus, statRangeBonus);
			}
			return Mathf.RoundToInt((float)timeToProduceFormula.Expression.Value);
		}

		public override void Init()
		{
			// Base initialization runs before this class initializes its own formula.
			base.Init();
			timeToProduceFormula.Init();
		}
	}
}
