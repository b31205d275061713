/*
 * Serializable tuning values for mentoring: how long the mentor and student gauges take,
 * aspiration chance parameters, base-time ratio ranges for primary and secondary skills, and
 * mentor ability brackets. GetBaseTimeRatio maps a building's production base time linearly onto a
 * range of ratios. GetMentorStarsAbilityBonus returns the bonus of the first bracket that contains
 * the mentor's work ability.
 */
using Kingdom.Run.Stat;
using Kingdom.Run.Villager.Work;
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Building.Mentoring
{
	[Serializable]
	public class MentoringSettings
	{
		[Header("Mentors")]
		[Tooltip("Time to trigger the global mentor effects")]
		[SerializeField] private int mentorEffectsTime = 365;
		[SerializeField] private float charBonusMult = 0.25f;

		/// <summary>
		/// FormerlySerializedAs keeps values saved under the old field names when loading.
		/// </summary>
		[FormerlySerializedAs("mentorStat")]
		[SerializeField] private Stat.Stat mentorCarac;

		[FormerlySerializedAs("studentStat")]
		[SerializeField] private Stat.Stat studentCarac;


		[Header("Students")]
		[SerializeField]
		[Tooltip("Time to trigger the global student effects")] private int studentEffecsTime = 365;


		[Header("Aspiration")]
		[SerializeField] private float aspirationCap = 0.02f; //Maximum aspiration chance (2%)
		[SerializeField] private float startingAspirationChances = 0.05f;
		[SerializeField] private float expoFactor = 0.01f;
		[SerializeField] private float maxBaseTime = 1095f;
		/// <summary>
		/// Compared against StudentSlot.AspirationEvolChancesGaugeTime, which adds up the days
		/// passed.
		/// </summary>
		[SerializeField] private int aspirationEvolChancesIncrementationDelay = 365;

		[Header("Other settings")]
		[SerializeField] private ConstBaseTimeRatio primarySkillBaseTimeRatio;
		[SerializeField] private ConstBaseTimeRatio secondarySkillBaseTimeRatio;

		[Space(10)]
		[SerializeField] private WorkAbilityBonus[] workAbilityBonus;


		public int MentorEffectsTime
		{
			get { return mentorEffectsTime; }
		}

		public int StudentEffecsTime
		{
			get { return studentEffecsTime; }
		}

		public float CharBonusMult
		{
			get { return charBonusMult; }
		}

		public float AspirationCap
		{
			get { return aspirationCap; }
		}

		public float StartingAspirationChances
		{
			get { return startingAspirationChances; }
		}

		public float ExpoFactor
		{
			get { return expoFactor; }
		}

		public float MaxBaseTime
		{
			get { return maxBaseTime; }
		}

		public int AspirationEvolChancesIncrementationDelay
		{
			get { return aspirationEvolChancesIncrementationDelay; }
		}

		public Stat.Stat MentorCarac
		{
			get { return mentorCarac; }
		}

		public Stat.Stat StudentCarac
		{
			get { return studentCarac; }
		}


		public float GetPrimarySkillBaseTimeRatio(StudentSlot workerSlot)
        {
			return GetBaseTimeRatio(workerSlot, primarySkillBaseTimeRatio);
        }

		public float GetSecondarySkillBaseTimeRatio(StudentSlot workerSlot)
		{
			return GetBaseTimeRatio(workerSlot, secondarySkillBaseTimeRatio);
		}

		public float GetMentorStarsAbilityBonus(StudentSlot workerSlot)
        {
			// Requires the student slot to have a linked mentor slot; an empty mentor seat gives a
			// null villager to the ability lookup.
			float mentorWorkAbility = Villager.Work.Work.GetVillagerWorkAbility(workerSlot.Building, workerSlot.LinkedMentorSlot.Villager);

			// Brackets are checked in order and the first match wins. The upper bound is exclusive
			// unless MaxAbility is 1 or more, so an ability exactly at the top value still
			// matches. With brackets 0–0.5 and 0.5–1, ability 0.5 falls in the second and 1.0 also
			// falls in the second.
			for (int i = 0; i < workAbilityBonus.Length; i++)
			{
				if (workAbilityBonus[i].MaxAbility < 1f)
				{
					if (mentorWorkAbility >= workAbilityBonus[i].MinAbility && mentorWorkAbility < workAbilityBonus[i].MaxAbility)
						return workAbilityBonus[i].AbilityBonus;
				}
				else
				{
					if (mentorWorkAbility >= workAbilityBonus[i].MinAbility && mentorWorkAbility <= workAbilityBonus[i].MaxAbility)
						return workAbilityBonus[i].AbilityBonus;
				}
			}

			// An ability outside every bracket gets no bonus.
			return 0f;
		}

		protected float GetBaseTimeRatio(StudentSlot workerSlot, ConstBaseTimeRatio baseTimeRatio)
		{
			// Example: base time 730 with a range of 365 to 1095 gives 0.5. With ratios 0.2 to 0.6
			// the result is 0.2 + 0.4 × 0.5 = 0.4. The percentage is not clamped, so base times
			// outside the range go past the ratio bounds. MinBaseTime and MaxBaseTime must differ.
			float productionBaseTimePercent = (workerSlot.Building.BuildingEffects.ProductionsEffects.BaseTime - baseTimeRatio.MinBaseTime) / (baseTimeRatio.MaxBaseTime - baseTimeRatio.MinBaseTime); //Get '% of max base time'

			return (baseTimeRatio.MinConstRatio + (baseTimeRatio.MaxConstRatio - baseTimeRatio.MinConstRatio) * productionBaseTimePercent); //Get '% of max const ratio' and add it to the 'min const ratio'
		}
	}
}
