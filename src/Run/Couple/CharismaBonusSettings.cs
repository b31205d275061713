using System;
using Kingdom.Application.Formula;
using Kingdom.Run.Stat;
using Kingdom.Run.Villager;
using UnityEngine;

namespace Kingdom.Run.Couple
{
	/// <summary>
	/// Gives a bonus on couple outing, according to one's stat.
	/// </summary>
	[Serializable]
	public class CharismaBonusSettings
	{
		#region Inspector

		/// <summary>
		/// The chance a couple has to go on an outing.
		/// </summary>
		public float BaseChance => baseChance;

		/// <summary>
		/// Get the stat that gives a bonus chance to outing.
		/// </summary>
		public Stat.Stat Stat => stat;

		/// <summary>
		/// Gets the range of the stat bonus.
		/// Bonus bring down/up the base chance and so the chance to outing.
		/// </summary>
		public Vector2 StatBonusRange => statBonusRange;
		#endregion
		#region Method

		/// <summary>
		/// Returns the outing chance from BaseChance scaled by the villager's stat, mapped into
		/// StatBonusRange. With the default 0.05 base and a stat mapped to 0.02, the result is
		/// 0.001.
		/// </summary>
		public float GetValue(Villager.Villager villager)
		{
			// A missing villager adds no chance, so the caller can pass an absent partner without
			// checking first.
			if(villager == null)
			{
				return 0f;
			}
			Stat.Stat statData = villager.StatsOwner.GetStatById(Stat.Id);
			float statBonus = FormulaManager.GetStatRangeBonus(statData, StatBonusRange);
			return BaseChance * statBonus;
		}
		#endregion
		#region Var & Prop

		/// <summary>
		/// The chance a couple has to go on an outing.
		/// </summary>
		[SerializeField] [Range(0f, 1f)] private float baseChance = 0.05f;

		/// <summary>
		/// Get the stat that gives a bonus chance to outing.
		/// </summary>
		[SerializeField] private Stat.Stat stat;

		/// <summary>
		/// Gets the range of the stat bonus.
		/// Bonus bring down/up the base chance and so the chance to outing.
		/// </summary>
		[SerializeField] private Vector2 statBonusRange = new Vector2(0.01f, 0.035f);

		#endregion
	}
}
