/*
 * A student-slot effect that raises the student's value in the building's primary skill by a
 * formula amount. The gain is capped so that the student never ends above the mentor's value in
 * that skill. ComputeFormulas binds the student slot into the formula, and TriggerEffect applies
 * the capped gain. GetProductionEffectData runs the same computation for display and reports the
 * part removed by the cap as MentorCap. Nothing is saved.
 */
using System;
using System.Collections.Generic;
using Framework.Save;
using Kingdom.Application.Formula;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.Trait.TraitEffect;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Building.Mentoring
{
	[Serializable]
	public class IncreaseStudentSkillsEffect : BuildingMentoringEffect, IProductionEffectDataContainer, ISerializable
	{
		public static class Constants
		{
			public const string Id = "IncreaseStudentSkills";
		}

		[SerializeField]
		private Kingdom.Run.Stat.Stat mentorStat;

		[SerializeField]
		private Kingdom.Run.Stat.Stat studentStat;

		[Header("Formulas")]
		[SerializeField]
		private Kingdom.Application.Formula.Formula primarySkillAmount;

		[SerializeField]
		private TooltipComputationLinesInterpreter tooltipComputationLinesInterpreter;

		/// <summary>
		/// Init fills this with five parameter names set to 0. Calling Init again resets the
		/// existing keys instead of adding them twice.
		/// </summary>
		private Dictionary<string, float> dicoFormulasParameters = new Dictionary<string, float>();

		public override string DescriptionLoca => string.Empty;

		public override string Id => "IncreaseStudentSkills";

		public Kingdom.Run.Stat.Stat MentorStat => mentorStat;

		public Kingdom.Run.Stat.Stat StudentStat => studentStat;

		public override void Init()
		{
			// The formula must be initialized before ComputeFormulas or any read of its
			// expression.
			primarySkillAmount.Init();
			string[] parameterNames = new string[5] { "AspirationTraitBonus", "BaseTimeRatio", "MentorStat", "StudentStat", "AbilityBonus" };
			for (int i = 0; i < parameterNames.Length; i++)
			{
				if (!dicoFormulasParameters.ContainsKey(parameterNames[i]))
				{
					dicoFormulasParameters.Add(parameterNames[i], 0f);
				}
				else
				{
					dicoFormulasParameters[parameterNames[i]] = 0f;
				}
			}
		}

		public override void TriggerEffect(WorkerSlot workerSlot)
		{
			// Requires a student slot with both a student and a mentor villager. The second check
			// also requires the mentor to have a StatsOwner.
			if (!(workerSlot is StudentSlot) || workerSlot.Villager == null || (workerSlot as StudentSlot).LinkedMentorSlot.Villager == null)
			{
				return;
			}
			StudentSlot studentSlot = workerSlot as StudentSlot;
			if (studentSlot?.Villager == null || studentSlot?.LinkedMentorSlot?.Villager?.StatsOwner == null)
			{
				return;
			}
			// The formula has to be bound to this student slot before its value is read, or the
			// value from the previously bound slot would be used.
			ComputeFormulas(studentSlot);
			float skillGain = primarySkillAmount.Expression.Value;
			float mentorSkill = studentSlot.LinkedMentorSlot.Villager.StatsOwner.GetStatById(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).GetFinalValue();
			float studentSkill = studentSlot.Villager.StatsOwner.GetStatById(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).GetFinalValue();
			float skillGap = 0f;
			// There are three cases, each with a mentor value of 10. A student at 12 gains 0. A
			// student at 8 with a gain of 3 is clamped to the gap and gains 2. A student at 5 with
			// a gain of 3 keeps the full 3.
			if (mentorSkill < studentSkill)
			{
				skillGap = -skillGain;
				skillGain = 0f;
			}
			else if (mentorSkill < studentSkill + skillGain)
			{
				skillGap = mentorSkill - studentSkill;
				skillGain = Mathf.Clamp(skillGain, 0f, skillGap);
			}
			// The stat is increased by the same primary-skill id that was used for both
			// comparisons.
			workerSlot.Villager.StatsOwner.IncreaseStat(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id, skillGain);
			TPSingleton<TownManager>.Instance.MentoringOwner.Log($"{"IncreaseStudentSkillsEffect"}, {"primary skill gain"}: {skillGain} for student: {workerSlot.Villager.Id}");
		}

		public void ComputeFormulas(StudentSlot studentSlot)
		{
			FormulaManager.FindStudentSkillEffect(primarySkillAmount.Expression, studentSlot);
		}

		/// <summary>
		/// Reads the expression without binding it again, so the result reflects the last
		/// ComputeFormulas call.
		/// </summary>
		public float GetPrimarySkillGainValue()
		{
			return primarySkillAmount.Expression.Value;
		}

		/// <summary>
		/// Returns the XP gain modifier of the first MentoringAffectSkillLearningEffect that lists
		/// affectedStat, searching traits in dictionary order, or 1 when no such effect exists.
		/// </summary>
		protected float GetAspirationBonus(StudentSlot workerSlot, Kingdom.Run.Stat.Stat affectedStat)
		{
			int effectIndex = 0;
			MentoringAffectSkillLearningEffect mentoringAffectSkillLearningEffect = null;
			foreach (Trait trait in workerSlot.Villager.TraitsOwner.Traits.Values)
			{
				if (trait.TraitEffects == null || trait.TraitEffects.Length == 0)
				{
					continue;
				}
				for (effectIndex = 0; effectIndex < trait.TraitEffects.Length; effectIndex++)
				{
					if (trait.TraitEffects[effectIndex] is MentoringAffectSkillLearningEffect)
					{
						mentoringAffectSkillLearningEffect = trait.TraitEffects[effectIndex] as MentoringAffectSkillLearningEffect;
						if (mentoringAffectSkillLearningEffect.HasSkill(affectedStat))
						{
							return mentoringAffectSkillLearningEffect.GetXpGainModifier(affectedStat);
						}
					}
				}
			}
			return 1f;
		}

		/// <summary>
		/// Follows the same capping as TriggerEffect but changes no stats. It returns one entry, or
		/// none when the student, the mentor or the mentor's stats are missing.
		/// </summary>
		public ProductionEffectData[] GetProductionEffectData(WorkerSlot workerSlot, global::Kingdom.Run.Building.Building building, bool conditionsHaveBeenMet)
		{
			StudentSlot studentSlot = workerSlot as StudentSlot;
			if (studentSlot?.Villager == null || studentSlot?.LinkedMentorSlot?.Villager?.StatsOwner == null)
			{
				return Array.Empty<ProductionEffectData>();
			}
			ComputeFormulas(studentSlot);
			float skillGain = primarySkillAmount.Expression.Value;
			float mentorSkill = studentSlot.LinkedMentorSlot.Villager.StatsOwner.GetStatById(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).GetFinalValue();
			float studentSkill = studentSlot.Villager.StatsOwner.GetStatById(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).GetFinalValue();
			float gainOverCap = 0f;
			float skillGap = 0f;
			// When the mentor is already below the student, gainOverCap stays 0, so MentorCap
			// shows 0 even though the gain drops to zero.
			if (mentorSkill < studentSkill)
			{
				skillGap = -skillGain;
				skillGain = 0f;
			}
			else if (mentorSkill < studentSkill + skillGain)
			{
				// gainOverCap is the part of the gain the mentor cap removes: gain 3, gap 2 gives 1,
				// shown as MentorCap -1.
				gainOverCap = skillGain;
				skillGap = mentorSkill - studentSkill;
				skillGain = Mathf.Clamp(skillGain, 0f, skillGap);
				gainOverCap -= skillGap;
			}
			StudentStatEffectData studentStatEffectData = new StudentStatEffectData(skillGain, studentSlot.Villager.StatsOwner.GetStatById(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id));
			// StatValue is the student's current value before any gain is applied.
			studentStatEffectData.StatValue = studentSlot.Villager.StatsOwner.GetStatById(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).GetFinalValue();
			studentStatEffectData.MentorCap = -gainOverCap;
			studentStatEffectData.TooltipComputationLinesInterpreter = tooltipComputationLinesInterpreter;
			return new ProductionEffectData[1] { studentStatEffectData };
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
