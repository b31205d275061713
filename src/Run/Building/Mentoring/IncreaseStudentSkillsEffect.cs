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
	/// <summary>
	/// Raises the student's primary skill, never past the mentor's level in that skill.
	/// </summary>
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

		private Dictionary<string, float> dicoFormulasParameters = new Dictionary<string, float>();

		public override string DescriptionLoca => string.Empty;

		public override string Id => "IncreaseStudentSkills";

		public Kingdom.Run.Stat.Stat MentorStat => mentorStat;

		public Kingdom.Run.Stat.Stat StudentStat => studentStat;

		public override void Init()
		{
			primarySkillAmount.Init();
			// Resets the five parameter entries to zero, whether added now or present from an
			// earlier Init.
			string[] array = new string[5] { "AspirationTraitBonus", "BaseTimeRatio", "MentorStat", "StudentStat", "AbilityBonus" };
			for (int i = 0; i < array.Length; i++)
			{
				if (!dicoFormulasParameters.ContainsKey(array[i]))
				{
					dicoFormulasParameters.Add(array[i], 0f);
				}
				else
				{
					dicoFormulasParameters[array[i]] = 0f;
				}
			}
		}

		public override void TriggerEffect(WorkerSlot workerSlot)
		{
			// The second null check repeats these conditions and also requires the mentor's
			// StatsOwner.
			if (!(workerSlot is StudentSlot) || workerSlot.Villager == null || (workerSlot as StudentSlot).LinkedMentorSlot.Villager == null)
			{
				return;
			}
			StudentSlot studentSlot = workerSlot as StudentSlot;
			if (studentSlot?.Villager == null || studentSlot?.LinkedMentorSlot?.Villager?.StatsOwner == null)
			{
				return;
			}
			ComputeFormulas(studentSlot);
			float num = (float)primarySkillAmount.Expression.Value;
			float finalValue = studentSlot.LinkedMentorSlot.Villager.StatsOwner.GetStatById(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).GetFinalValue();
			float finalValue2 = studentSlot.Villager.StatsOwner.GetStatById(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).GetFinalValue();
			float a = 0f;
			// Mentor 10, student 8, gain 3: the gain is clamped to 2. A mentor below the student
			// gives 0.
			if (finalValue < finalValue2)
			{
				a = -num;
				num = 0f;
			}
			else if (finalValue < finalValue2 + num)
			{
				a = finalValue - finalValue2;
				num = Mathf.Clamp(num, 0f, a);
			}
			workerSlot.Villager.StatsOwner.IncreaseStat(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id, num);
			TPSingleton<TownManager>.Instance.MentoringOwner.Log($"{"IncreaseStudentSkillsEffect"}, {"primary skill gain"}: {num} for student: {workerSlot.Villager.Id}");
		}

		public void ComputeFormulas(StudentSlot studentSlot)
		{
			FormulaManager.FindStudentSkillEffect(primarySkillAmount.Expression, studentSlot);
		}

		public float GetPrimarySkillGainValue()
		{
			return (float)primarySkillAmount.Expression.Value;
		}

		/// <summary>
		/// Returns the XP modifier of the first trait effect covering the stat, or 1 when none
		/// does; dictionary order decides which trait is used.
		/// </summary>
		protected float GetAspirationBonus(StudentSlot workerSlot, Kingdom.Run.Stat.Stat affectedStat)
		{
			int num = 0;
			MentoringAffectSkillLearningEffect mentoringAffectSkillLearningEffect = null;
			foreach (Trait value in workerSlot.Villager.TraitsOwner.Traits.Values)
			{
				if (value.TraitEffects == null || value.TraitEffects.Length == 0)
				{
					continue;
				}
				for (num = 0; num < value.TraitEffects.Length; num++)
				{
					if (value.TraitEffects[num] is MentoringAffectSkillLearningEffect)
					{
						mentoringAffectSkillLearningEffect = value.TraitEffects[num] as MentoringAffectSkillLearningEffect;
						if (mentoringAffectSkillLearningEffect.HasSkill(affectedStat))
						{
							return mentoringAffectSkillLearningEffect.GetXpGainModifier(affectedStat);
						}
					}
				}
			}
			return 1f;
		}

		public ProductionEffectData[] GetProductionEffectData(WorkerSlot workerSlot, global::Kingdom.Run.Building.Building building, bool conditionsHaveBeenMet)
		{
			StudentSlot studentSlot = workerSlot as StudentSlot;
			if (studentSlot?.Villager == null || studentSlot?.LinkedMentorSlot?.Villager?.StatsOwner == null)
			{
				return Array.Empty<ProductionEffectData>();
			}
			ComputeFormulas(studentSlot);
			float num = (float)primarySkillAmount.Expression.Value;
			float finalValue = studentSlot.LinkedMentorSlot.Villager.StatsOwner.GetStatById(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).GetFinalValue();
			float finalValue2 = studentSlot.Villager.StatsOwner.GetStatById(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).GetFinalValue();
			float num2 = 0f;
			float a = 0f;
			if (finalValue < finalValue2)
			{
				a = 0f - num;
				num = 0f;
			}
			else if (finalValue < finalValue2 + num)
			{
				// num2 is the part of the gain the mentor cap removes: gain 3, gap 2 gives 1,
				// shown as MentorCap -1.
				num2 = num;
				a = finalValue - finalValue2;
				num = Mathf.Clamp(num, 0f, a);
				num2 -= a;
			}
			StudentStatEffectData studentStatEffectData = new StudentStatEffectData(num, studentSlot.Villager.StatsOwner.GetStatById(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id));
			studentStatEffectData.StatValue = studentSlot.Villager.StatsOwner.GetStatById(workerSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).GetFinalValue();
			studentStatEffectData.MentorCap = 0f - num2;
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
