/*
 * A student-slot effect that may raise the student's aspiration trait by one level. The student
 * slot stores the chance in two parts. The raw part comes from aspirationEvolChancesFormula, which
 * is fed the mentor influence value. The bonus part grows through ImproveAspirationEvolChances,
 * using aspirationEvolFormula with mentor influence and constAspi. When
 * DoubleAspirationEvolChances is set, both parts are doubled. A successful roll raises the level,
 * recomputes the raw part and clears the bonus and the gauge time. Only an aspiration trait whose
 * skill-learning effect lists the building's primary skill qualifies, and GetProductionEffectData
 * reports the chance without rolling.
 */
using System;
using Framework.Expression;
using Framework.Save;
using Kingdom.Application.Formula;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.Trait.TraitEffect;
using TPLib;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Building.Mentoring
{
	public class IncreaseAspirationalTraitMentoringEffect : BuildingMentoringEffect, IProductionEffectDataContainer
	{
		public static class Constants
		{
			public const string Id = "IncreaseInspirationalTrait";
		}

		/// <summary>
		/// FormerlySerializedAs keeps values that were serialized under the name "formula" loading
		/// into this field.
		/// </summary>
		[SerializeField]
		[FormerlySerializedAs("formula")]
		private Kingdom.Application.Formula.Formula aspirationEvolChancesFormula;

		[SerializeField]
		private Kingdom.Application.Formula.Formula mentorInfluenceFormula;

		[SerializeField]
		private Kingdom.Application.Formula.Formula aspirationEvolFormula;

		[SerializeField]
		private Kingdom.Application.Formula.Formula constAspiFormula;

		[SerializeField]
		private TooltipComputationLinesInterpreter tooltipComputationLinesInterpreter;

		public override string DescriptionLoca { get; }

		public override string Id => "IncreaseInspirationalTrait";

		/// <summary>
		/// All four formulas must be initialized before any Get method reads their expressions.
		/// </summary>
		public override void Init()
		{
			aspirationEvolChancesFormula.Init();
			mentorInfluenceFormula.Init();
			aspirationEvolFormula.Init();
			constAspiFormula.Init();
		}

		public override void TriggerEffect(WorkerSlot workerSlot)
		{
			if (workerSlot?.Villager == null)
			{
				return;
			}
			StudentSlot studentSlot = workerSlot as StudentSlot;
			// Only a student slot with both a student and a villager in its linked mentor slot can
			// trigger the effect.
			if (studentSlot == null || studentSlot.LinkedMentorSlot.Villager == null)
			{
				return;
			}
			WorkerSlot linkedMentorSlot = studentSlot.LinkedMentorSlot as WorkerSlot;
			Trait trait = studentSlot.Villager.TraitsOwner.GetTrait(Trait.EnumSubCategory.Aspiration);
			if (!IsStudentAspirationTraitValid(workerSlot, trait))
			{
				TPSingleton<TownManager>.Instance.MentoringOwner.Log($"IncreaseAspirationalTraitMentoringEffect failed to trigger effect because {studentSlot.Villager.Id} has an incompatible Aspiration Trait for this building {studentSlot.Building.Id}");
				return;
			}
			// float.MinValue marks chances that have not been computed yet. The raw part is then
			// computed once, before the first roll, from the current mentor.
			if (studentSlot.AspirationEvolChances == float.MinValue)
			{
				float mentorInfluenceValue = GetMentorInfluenceValue(linkedMentorSlot);
				studentSlot.AspirationEvolChancesRaw = GetAspirationEvolChances(linkedMentorSlot, mentorInfluenceValue);
				if (MentoringOwner.DoubleAspirationEvolChances)
				{
					studentSlot.AspirationEvolChancesRaw *= 2f;
				}
			}
			if (UnityEngine.Random.Range(0f, 1f) < studentSlot.AspirationEvolChances)
			{
				TPSingleton<TownManager>.Instance.MentoringOwner.Log(string.Format("IncreaseAspirationalTraitMentoringEffect <b>succeeded</b> to increase aspiration's Trait {0} for {1} ! Mentor is {2}, chances were of {3}{4}", trait.Id, studentSlot.Villager.Id, linkedMentorSlot.Villager.Id, studentSlot.AspirationEvolChances * 100f, "%"));
				// After a success the raw chance is recomputed from the mentor as it is now, and
				// the accumulated bonus is dropped. The next level therefore starts again from the
				// base chance.
				float mentorInfluenceValue = GetMentorInfluenceValue(linkedMentorSlot);
				studentSlot.AspirationEvolChancesRaw = GetAspirationEvolChances(linkedMentorSlot, mentorInfluenceValue);
				studentSlot.AspirationEvolChancesBonus = 0f;
				if (MentoringOwner.DoubleAspirationEvolChances)
				{
					studentSlot.AspirationEvolChancesRaw *= 2f;
				}
				// The new level is the trait's current level plus one, applied by the trait id.
				workerSlot.Villager.TraitsOwner.SetLevel(trait.Id, trait.Level + 1);
				// Resetting the gauge time here restarts the progress toward the next chance
				// improvement.
				studentSlot.AspirationEvolChancesGaugeTime = 0;
				TPSingleton<TownManager>.Instance.MentoringOwner.Log(string.Format("IncreaseAspirationalTraitMentoringEffect reset chances to improve aspiration's Trait of {0}, new chances : {1}{2}", trait.Id, studentSlot.AspirationEvolChances * 100f, "%"));
			}
			else
			{
				TPSingleton<TownManager>.Instance.MentoringOwner.Log(string.Format("IncreaseAspirationalTraitMentoringEffect <b>failed</b> to increase aspiration's Trait {0} for {1} ! Mentor is {2}, chances were of {3}{4}", trait.Id, studentSlot.Villager.Id, linkedMentorSlot.Villager.Id, studentSlot.AspirationEvolChances * 100f, "%"));
			}
		}

		/// <summary>
		/// Returns false for a null trait. Otherwise it returns true when any
		/// MentoringAffectSkillLearningEffect in RefTraitEffects lists a skill whose id equals the
		/// building's primary skill id. Every effect is scanned even after a match, and effects of
		/// other types are skipped.
		/// </summary>
		private bool IsStudentAspirationTraitValid(WorkerSlot workerSlot, Trait studentAspirationTrait)
		{
			if (studentAspirationTrait == null)
			{
				return false;
			}
			Building building = workerSlot.Building;
			bool result = false;
			for (int i = 0; i < studentAspirationTrait.RefTraitEffects.Length; i++)
			{
				MentoringAffectSkillLearningEffect mentoringAffectSkillLearningEffect = studentAspirationTrait.RefTraitEffects[i] as MentoringAffectSkillLearningEffect;
				if (mentoringAffectSkillLearningEffect == null)
				{
					continue;
				}
				FloatStat[] skills = mentoringAffectSkillLearningEffect.Skills;
				foreach (FloatStat skill in skills)
				{
					if (skill.Id == building.BuildingProfile.BuildingPrimarySkill.Id)
					{
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Ignores null and non-student slots. Each call adds one increment to the stored bonus, so
		/// for example three calls that each give 0.05 add 0.15 to the chance.
		/// </summary>
		public void ImproveAspirationEvolChances(WorkerSlot workerSlot)
		{
			if (workerSlot == null || !(workerSlot is StudentSlot studentSlot))
			{
				return;
			}
			WorkerSlot linkedMentorSlot = studentSlot.LinkedMentorSlot as WorkerSlot;
			float mentorInfluenceValue = GetMentorInfluenceValue(linkedMentorSlot);
			float constAspi = GetConstAspi(linkedMentorSlot);
			float aspirationEvol = GetAspirationEvol(linkedMentorSlot, mentorInfluenceValue, constAspi);
			if (MentoringOwner.DoubleAspirationEvolChances)
			{
				aspirationEvol *= 2f;
			}
			studentSlot.AspirationEvolChancesBonus += aspirationEvol;
			TPSingleton<TownManager>.Instance.MentoringOwner.Log(string.Format("IncreaseAspirationalTraitMentoringEffect increased the chances for {0} to improve is aspiration's Trait ! New chances : {1}{2} Mentor is {3}", studentSlot.Villager.Id, studentSlot.AspirationEvolChances * 100f, "%", linkedMentorSlot.Villager.Id));
		}

		/// <summary>
		/// The expression object is shared, so the parameters bound just before reading decide the
		/// result. The value also depends on the order in which callers use the same formula.
		/// </summary>
		public float GetMentorInfluenceValue(WorkerSlot workerSlot)
		{
			FormulaManager.FindMentoringData(mentorInfluenceFormula.Expression);
			FormulaManager.FindMentorEffect(mentorInfluenceFormula.Expression, workerSlot);
			return mentorInfluenceFormula.Expression.Value;
		}

		/// <summary>
		/// Binds building data, the mentor effect and mentoring data into the constAspi expression,
		/// then reads its value.
		/// </summary>
		public float GetConstAspi(WorkerSlot workerSlot)
		{
			FormulaManager.FindBuildingDatas(constAspiFormula.Expression, workerSlot);
			FormulaManager.FindMentorEffect(constAspiFormula.Expression, workerSlot);
			FormulaManager.FindMentoringData(constAspiFormula.Expression);
			return constAspiFormula.Expression.Value;
		}

		/// <summary>
		/// Only the MentorInfluence and ConstAspi parameters are replaced with the arguments. Every
		/// other parameter is written back with its current value, so whatever was set before stays
		/// in effect.
		/// </summary>
		public float GetAspirationEvol(WorkerSlot workerSlot, float mentorInfluence, float constAspi)
		{
			foreach (string key in aspirationEvolFormula.Expression.Parameters.Keys)
			{
				Parameter parameter = aspirationEvolFormula.Expression.Parameters[key];
				double value;
				switch (key)
				{
				case "MentorInfluence":
					value = mentorInfluence;
					break;
				case "ConstAspi":
					value = constAspi;
					break;
				default:
					value = ((Number)aspirationEvolFormula.Expression.Parameters[key]).Value;
					break;
				}
				((Number)parameter).Value = value;
			}
			return aspirationEvolFormula.Expression.Value;
		}

		/// <summary>
		/// The Find calls run first and the explicit assignment runs last, so the MentorInfluence
		/// argument wins over any value those calls bound to that parameter.
		/// </summary>
		public float GetAspirationEvolChances(WorkerSlot workerSlot, float mentorInfluence)
		{
			FormulaManager.FindBuildingDatas(aspirationEvolChancesFormula.Expression, workerSlot);
			FormulaManager.FindMentoringData(aspirationEvolChancesFormula.Expression);
			FormulaManager.FindMentorEffect(aspirationEvolChancesFormula.Expression, workerSlot);
			foreach (string key in aspirationEvolChancesFormula.Expression.Parameters.Keys)
			{
				Parameter parameter = aspirationEvolChancesFormula.Expression.Parameters[key];
				double value;
				if (key == "MentorInfluence")
				{
					value = mentorInfluence;
				}
				else
				{
					value = ((Number)aspirationEvolChancesFormula.Expression.Parameters[key]).Value;
				}
				((Number)parameter).Value = value;
			}
			return aspirationEvolChancesFormula.Expression.Value;
		}

		/// <summary>
		/// Returns an empty array when there is no student, the slot is not a student slot, the
		/// mentor slot is empty, or the student has neither a qualifying aspiration trait nor a
		/// work trait.
		/// </summary>
		public ProductionEffectData[] GetProductionEffectData(WorkerSlot workerSlot, Building building, bool conditionsHaveBeenMet)
		{
			if (workerSlot?.Villager == null)
			{
				return Array.Empty<ProductionEffectData>();
			}
			StudentSlot studentSlot = workerSlot as StudentSlot;
			if (studentSlot == null || studentSlot.LinkedMentorSlot.Villager == null)
			{
				return Array.Empty<ProductionEffectData>();
			}
			Trait aspirationTrait = studentSlot.Villager.TraitsOwner.GetTrait(Trait.EnumSubCategory.Aspiration);
			Trait workTrait = studentSlot.Villager.TraitsOwner.GetTrait(Trait.EnumSubCategory.Work);
			bool isAspirationTraitValid = IsStudentAspirationTraitValid(workerSlot, aspirationTrait);
			WorkerSlot linkedMentorSlot = studentSlot.LinkedMentorSlot as WorkerSlot;
			if (!isAspirationTraitValid && workTrait == null)
			{
				return Array.Empty<ProductionEffectData>();
			}
			float aspirationEvolChances = studentSlot.AspirationEvolChances;
			// For a preview that has not been computed yet, the chance is calculated here but not
			// stored on the slot. Only a trigger writes AspirationEvolChancesRaw.
			if (aspirationEvolChances == float.MinValue && isAspirationTraitValid)
			{
				float mentorInfluenceValue = GetMentorInfluenceValue(studentSlot);
				aspirationEvolChances = GetAspirationEvolChances(linkedMentorSlot, mentorInfluenceValue);
			}
			// With an aspiration trait, that trait is shown with its chance and HasValue is true.
			// Otherwise the work trait is shown with a chance of 0 and HasValue false, and any
			// work trait adds the "Max" label.
			StudentTraitProductionEffectData studentTraitProductionEffectData = new StudentTraitProductionEffectData((aspirationTrait != null) ? aspirationEvolChances : 0f, (aspirationTrait != null) ? aspirationTrait : workTrait);
			studentTraitProductionEffectData.HasValue = aspirationTrait != null;
			studentTraitProductionEffectData.Label = ((workTrait != null) ? "Max" : string.Empty);
			studentTraitProductionEffectData.TooltipComputationLinesInterpreter = tooltipComputationLinesInterpreter;
			return new ProductionEffectData[1] { studentTraitProductionEffectData };
		}

		public override void Deserialize(ISerializedData serializedData)
		{
		}

		public override ISerializedData Serialize()
		{
			return null;
		}
	}
}
