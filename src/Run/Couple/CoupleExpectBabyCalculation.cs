using Kingdom.Application.Formula;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Debugging;
using UnityEngine;

namespace Kingdom.Run.Couple
{
	/// <summary>
	/// Baby chance rules. Every entry point reads settings from TownManager, and some assume that
	/// singleton exists.
	/// </summary>
	public class CoupleExpectBabyCalculation
	{
		#region Properties

		private static CoupleParenthoodSettings CoupleParenthoodSettings
		{
			get
			{
				if(TPSingleton<TownManager>.Exist() == false)
				{
					return null;
				}
				
				return TPSingleton<TownManager>.Instance.DatingOwner.CoupleParenthoodSettings;
			}
		}

		#endregion
		/// <summary>
		/// Gets the chance of having a baby, optionally logging it.
		/// </summary>
		public static float GetExpectBabyChances(Couple couple, bool isLoggingInConsole = false)
		{
			// Settings, a null couple and unmarried couples all yield zero before any member is
			// read. This lets the later code assume a married couple with both members.
			if(CoupleParenthoodSettings == null || couple == null || couple.IsMarried() == false)
			{
				return 0f;
			}
			
			if(CheckIfCoupleCantExpectBabyWithTraits(couple))
			{
				if (isLoggingInConsole)
				{
					TPSingleton<DebugManager>.Instance.LogDevConsole($"GetExpectBabyChances for {couple.Id} : 0.");
				}
				return 0f;
			}
			
			// Binds the couple into the shared formula before reading Value. The expression object
			// is shared, so the bind and the read must stay together.
			FormulaManager.FindCoupleData(CoupleParenthoodSettings.BabyProbabilityFormula.Expression, couple);
			float value = (float) CoupleParenthoodSettings.BabyProbabilityFormula.Expression.Value;

			if (isLoggingInConsole)
			{
				TPSingleton<DebugManager>.Instance.LogDevConsole($"GetExpectBabyChances for {couple.Id} : {value}.");
			}
			// Only negative results are clamped, raising them to 0. There is no upper limit.
			return Mathf.Clamp(value, 0f, value);
		}

		/// <summary>
		/// Gets the chance bonus related to the couple affection.
		/// </summary>
		public static float GetCoupleLoveBonus(Couple couple)
		{
			return GetCoupleLoveBonus(couple.CoupleAffection.GetAffection());
		}

		/// <summary>
		/// Gets the chance bonus related to the couple affection.
		/// </summary>
		public static float GetCoupleLoveBonus(float coupleAffection)
		{
			// Unlike its neighbours, this does not check for missing settings, so it throws when
			// TownManager is absent.
			return FormulaManager.GetRangeBonus(coupleAffection, CoupleParenthoodSettings.LoveBonusRange);
		}

		/// <summary>
		/// Some traits will make the couple never have baby, whatever the other chance formulae can say.
		/// </summary>
		public static bool CheckIfCoupleCantExpectBabyWithTraits(Couple couple)
		{
			if(CoupleParenthoodSettings == null)
			{
				return false;
			}
			
			for(int i = 0; i < CoupleParenthoodSettings.CantHaveBabiesTraits.Length; i++)
			{
				// Both members are dereferenced, so the couple must have a partner. One blocking
				// trait on either member stops the baby chance.
				if(couple.Owner.TraitsOwner.HasTrait(CoupleParenthoodSettings.CantHaveBabiesTraits[i].Id) || couple.Partner.TraitsOwner.HasTrait(CoupleParenthoodSettings.CantHaveBabiesTraits[i].Id))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Tells if the age malus of a couple is low enough to block the forced baby.
		/// </summary>
		public static bool IsAgeBlockingForceBaby(Couple couple)
		{
			// Since the multiplier sums both members' maluses, the threshold compares against a
			// two-person total.
			return GetCoupleAgeMalusMultiplier(couple) <= CoupleParenthoodSettings.ForceBabyAgeMultiplierDisabled;
		}

		/// <summary>
		/// Gets the chance bonus related to the couple linked stat.
		/// </summary>
		public static float GetCoupleExpectBabyChancesTraitsBonus(Couple couple)
		{
			if(CoupleParenthoodSettings == null || couple == null || couple.IsMarried() == false)
			{
				return 0f;
			}
			
			float finalBonus = 0f;
			// Stat values are divided by 100 in float, so two stats of 20 give a bonus of 0.4.
			finalBonus += couple.Owner.StatsOwner.GetStatById(CoupleParenthoodSettings.LinkedStat.Id).GetFinalValue() / 100 +
			              couple.Partner.StatsOwner.GetStatById(CoupleParenthoodSettings.LinkedStat.Id).GetFinalValue() / 100;
			return finalBonus;
		}

		/// <summary>
		/// Gets the malus of a couple age to reduce their chances of having child.
		/// </summary>
		public static float GetCoupleAgeMalusMultiplier(Couple couple)
		{
			if(CoupleParenthoodSettings == null)
			{
				return 1f;
			}
			
			// When either member has reached MinAgeMalus, the result is the sum of both members'
			// multipliers. Otherwise it stays at 1.
			if(couple.Owner.Identity.PhysicalIdentity.PhysicalAging.Age >= CoupleParenthoodSettings.MinAgeMalus ||
			   couple.Partner.Identity.PhysicalIdentity.PhysicalAging.Age >= CoupleParenthoodSettings.MinAgeMalus)
			{
				float finalMalus = 0f;
				var ownerMalus = GetVillagerAgeMalus(couple.Owner);
				var partnerMalus = GetVillagerAgeMalus(couple.Partner);
				finalMalus += ownerMalus + partnerMalus;
				return finalMalus;
			}
			
			return 1f;
		}

		private static float GetVillagerAgeMalus(Villager.Villager villager)
		{
			if(CoupleParenthoodSettings == null)
			{
				return 0;
			}
			if(villager.Identity.PhysicalIdentity.PhysicalAging.Age >= CoupleParenthoodSettings.MinAgeMalus)
			{
				if(villager.Identity.PhysicalIdentity.PhysicalAging.Age >= CoupleParenthoodSettings.MaxAgeMalus)
				{
					return CoupleParenthoodSettings.MaxAgeMalusMultiplier;
				}
				//Distance between end of the clamp and beginning
				float distanceMinMaxAgeMalus = CoupleParenthoodSettings.MaxAgeMalus - CoupleParenthoodSettings.MinAgeMalus;
				
				// The multiplier falls linearly from MinAgeMalusMultiplier at MinAgeMalus toward 0
				// at MaxAgeMalus. For example, with min 1, ages 40 to 50, and age 45, the result
				// is 1 - 5 × 0.1 = 0.5. At MaxAgeMalus and beyond, MaxAgeMalusMultiplier applies
				// instead.
				return (CoupleParenthoodSettings.MinAgeMalusMultiplier - (villager.Identity.PhysicalIdentity.PhysicalAging.Age - CoupleParenthoodSettings.MinAgeMalus) * (CoupleParenthoodSettings.MinAgeMalusMultiplier/distanceMinMaxAgeMalus));
			}

			return CoupleParenthoodSettings.NoAgeMalusMultiplier;
		}
	}
}
