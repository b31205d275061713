/*
 * Applies a fixed change to one stat, either for the villager in the event's target slot
 * (ChangeStatEventEffect) or for every living villager who matches a set of profilings
 * (ChangeStatGroupEventEffect). Both read a signed statChangeValue. A positive value goes to
 * IncreaseStat and a negative one goes to DecreaseStat as a positive magnitude. Both build a
 * description from the value's sign, its absolute value and the stat's localized name.
 */
using System;
using Framework;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using UnityEngine;
using Kingdom.Application.Localisation;
using TPLib;
using TPLib.Localization;

namespace Kingdom.Run.TownEvent.EventEffect
{
	#region ChangeStatEventEffect
	[Serializable]
	public class ChangeStatEventEffect : ActorTargetEventEffect
	{
		[SerializeField]
		private Stat.Stat targetStat;
		/// <summary>
		/// Signed amount: its sign picks between IncreaseStat and DecreaseStat, and its magnitude
		/// is the amount passed. The inspector limits it to -10000..10000.
		/// </summary>
		[SerializeField]
		[Range(-10000, 10000)]
		private float statChangeValue = 1.0f;
		/// <summary>
		/// The sign is written out separately from the magnitude. 3 renders as "+ 3" and -2.5
		/// renders as "- 2.5"; since only values above zero get "+", 0 renders as "- 0".
		/// </summary>
		public override string DescriptionLoca =>
			Localizer.Format(DescriptionKey, $"{(statChangeValue > 0 ? "+" : "-")} {Mathf.Abs(statChangeValue)}",
				targetStat.StylizedSmallLocalizedName);


		public override void Copy(EventEffect effectToCopy)
		{
			// Base settings such as the target actor id are copied first, then this type's own
			// fields. The cast throws if effectToCopy is another effect type.
			base.Copy(effectToCopy);
			ChangeStatEventEffect changeStatEventEffect = (ChangeStatEventEffect) effectToCopy;
			this.targetStat = changeStatEventEffect.targetStat;
			this.statChangeValue = changeStatEventEffect.statChangeValue;
		}

		public override Kingdom.Run.TownEvent.EventEffect.EventEffect CreateInstance() =>
			new ChangeStatEventEffect();

		public override void TriggerEffect()
		{
			// The base trigger runs before TargetSlot is read here.
			base.TriggerEffect();
			// An empty slot logs an error and changes nothing.
			if (TargetSlot.Villager == null)
			{
				TownManager.Instance.EventOwner.LogError(
					$"The {nameof(ChangeStatEventEffect)} was canceled because the target slot {ActorTargetId} is empty. Was the event force triggered?");
				return;
			}

			if (statChangeValue > 0)
			{
				TargetSlot.Villager.StatsOwner.IncreaseStat(targetStat.Id, statChangeValue);
				return;
			}

			// A value of exactly 0 matches neither branch, so no stat changes and nothing is
			// logged.
			if (statChangeValue < 0)
			{
				// DecreaseStat takes a positive amount, so -3 is negated and passed as 3.
				TargetSlot.Villager.StatsOwner.DecreaseStat(targetStat.Id, -statChangeValue);
			}
		}
	}

	#endregion

	#region ChangeStatGroupEventEffect

	[Serializable]
	public class ChangeStatGroupEventEffect : Kingdom.Run.TownEvent.EventEffect.EventEffect
	{
		[SerializeField]
		private Stat.Stat targetStat;
		[SerializeField]
		[Range(-10000, 10000)]
		private float statChangeValue = 1.0f;
		/// <summary>
		/// Filters that a villager must match before the change applies. SerializeReference lets
		/// the array hold derived Profiling types.
		/// </summary>
		[SerializeField]
		[SerializeReference]
		private Villager.Profiling.Profiling[] profilings;
		public override string DescriptionLoca =>
			Localizer.Format(DescriptionKey, $"{(statChangeValue > 0 ? "+" : "-")} {Mathf.Abs(statChangeValue)}",
				targetStat.ColoredLocalizedName, Villager.Profiling.Profiling.GetLocalizedShortDesc(profilings));

		/// <summary>
		/// The profilings array reference is shared with the source effect, not cloned.
		/// </summary>
		public override void Copy(Kingdom.Run.TownEvent.EventEffect.EventEffect effectToCopy)
		{
			ChangeStatGroupEventEffect changeStatGroupEventEffect = (ChangeStatGroupEventEffect) effectToCopy;
			this.targetStat = changeStatGroupEventEffect.targetStat;
			this.statChangeValue = changeStatGroupEventEffect.statChangeValue;
			this.profilings = changeStatGroupEventEffect.profilings;
		}

		public override Kingdom.Run.TownEvent.EventEffect.EventEffect CreateInstance() =>
			new ChangeStatGroupEventEffect();

		public override void Init() { }

		public override void TriggerEffect()
		{
			// Unlike the single-target effect, a zero change is reported as a warning here before
			// any villager is visited.
			if (statChangeValue == 0.0)
			{
				TownManager.Instance.LogWarning(
					$"{nameof(ChangeStatGroupEventEffect)} failed beacause the Stat Change Value is equal to 0.");
				return;
			}

			foreach (Villager.Villager livingVillager in TownManager.Instance.VillagerOwner.LivingVillagers)
			{
				// A null or empty profilings array applies the change to every living villager.
				if (profilings == null || profilings.Length == 0)
				{
					ChangeStat(livingVillager);
					continue;
				}
				// A villager qualifies only if every profiling reports HasCharacteristic. The
				// first failing profiling stops the check for that villager.
				bool conditionOk = true;
				for (int index = 0; index < profilings.Length; index++)
				{
					if (!profilings[index].HasCharacteristic(livingVillager))
					{
						conditionOk = false;
						break;
					}
				}

				if (conditionOk)
					ChangeStat(livingVillager);
			}
		}

		/// <summary>
		/// Same sign rule as the single-target effect: positive increases, negative decreases by
		/// its magnitude. It is only reached with a non-zero value because TriggerEffect returns
		/// early on 0.
		/// </summary>
		private void ChangeStat(Villager.Villager villager)
		{
			if (statChangeValue > 0)
			{
				villager.StatsOwner.IncreaseStat(targetStat.Id, statChangeValue);
				return;
			}

			if (statChangeValue < 0)
			{
				villager.StatsOwner.DecreaseStat(targetStat.Id, -statChangeValue);
			}
		}
	}

	#endregion
}
