using System;
using Kingdom.Application.Formula;
using Kingdom.Run.Resource;
using UnityEngine;
using Trait = Kingdom.Run.Villager.Trait.Trait;

namespace Kingdom.Run.Couple
{
	/// <summary>
	/// Tuning of babies for married couples: how often and how likely a couple expects one, the
	/// bonuses and age maluses on that chance, the traits involved and the house popup costs.
	/// </summary>
	[Serializable]
	public class CoupleParenthoodSettings
	{
		#region Inspector

		/// <summary>
		/// Days between two tries of a family to expect a baby.
		/// </summary>
		public int TryToExpectABabyTime => tryToExpectABabyTime;

		/// <summary>
		/// The chance of a try, bound to the couple before it is read.
		/// </summary>
		public Formula BabyProbabilityFormula => babyProbabilityFormula;

		/// <summary>
		/// Bonus on the chance, mapped from the couple affection.
		/// </summary>
		public Vector2 LoveBonusRange => loveBonusRange;

		/// <summary>
		/// Stat of both members that adds to the chance (a value of 20 adds 0.2).
		/// </summary>
		public Stat.Stat LinkedStat => linkedStat;

		/// <summary>
		/// From MinAgeMalus a member's multiplier falls from MinAgeMalusMultiplier; from MaxAgeMalus
		/// it is MaxAgeMalusMultiplier. Younger members count NoAgeMalusMultiplier.
		/// </summary>
		public int MinAgeMalus => minAgeMalus;
		public int MaxAgeMalus => maxAgeMalus;
		public float MinAgeMalusMultiplier => minAgeMalusMultiplier;
		public float MaxAgeMalusMultiplier => maxAgeMalusMultiplier;
		public float NoAgeMalusMultiplier => noAgeMalusMultiplier;

		/// <summary>
		/// A couple whose age multiplier is at or below this cannot be forced to have a baby.
		/// </summary>
		public float ForceBabyAgeMultiplierDisabled => forceBabyAgeMultiplierDisabled;

		public Trait[] CantHaveBabiesTraits => cantHaveBabiesTraits;

		/// <summary>
		/// Given to the partner carrying the baby; the other member gets the procreate or the
		/// adopt variant.
		/// </summary>
		public Trait ExpectingBaby => expectingBaby;
		public Trait ExpectingBabyProcreate => expectingBabyProcreate;
		public Trait ExpectingBabyAdopt => expectingBabyAdopt;

		public ResourceCost ForceExpectBabyCost => forceExpectBabyCost;
		public ResourceCost ForceNoBabiesCost => forceNoBabiesCost;

		[SerializeField]
		private int tryToExpectABabyTime;

		[SerializeField] private Formula babyProbabilityFormula;

		[SerializeField] private Vector2 loveBonusRange;

		[SerializeField] private Stat.Stat linkedStat;

		[SerializeField] private int minAgeMalus;
		[SerializeField] private int maxAgeMalus;
		[SerializeField] [Range(0f, 1f)] private float minAgeMalusMultiplier;
		[SerializeField] [Range(0f, 1f)] private float maxAgeMalusMultiplier;
		[SerializeField] [Range(0f, 1f)] private float noAgeMalusMultiplier;

		[SerializeField] [Range(0f, 2f)] private float forceBabyAgeMultiplierDisabled;

		[SerializeField] private Trait[] cantHaveBabiesTraits;

		[SerializeField] private Trait expectingBaby;
		[SerializeField] private Trait expectingBabyProcreate;
		[SerializeField] private Trait expectingBabyAdopt;

		[SerializeField] private ResourceCost forceExpectBabyCost;
		[SerializeField] private ResourceCost forceNoBabiesCost;

		#endregion

		#region Methods

		public void Init()
		{
			babyProbabilityFormula.Init();
		}

		#endregion
	}
}
