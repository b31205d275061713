using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Save;
using Kingdom.Application.Formula;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Trait;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Building.Mentoring
{
	[Serializable]
	public class LearnTraitFromMentorEffect : BuildingMentoringEffect, ISerializable
	{
		public static class Constants
		{
			public const string Id = "LearnTraitFromMentor";
		}

		[SerializeField]
		private Kingdom.Run.Stat.Stat linkedStatRangeBonus;

		[SerializeField]
		private Vector2 statRangeBonus = new Vector2(1f, 5f);

		[SerializeField]
		private Formula formula;

		[SerializeField]
		private Kingdom.Run.Villager.TraitSource.TraitSourceTemplate traitSourceTemplate;

		public override string DescriptionLoca => Localizer.Format(DescriptionKey, linkedStatRangeBonus.StylizedSmallLocalizedName);

		public override string Id => "LearnTraitFromMentor";

		public override void Init()
		{
			formula.Init();
		}

		/// <summary>
		/// Collects the mentor's educational traits the student can take, but only logs when there
		/// are none; no trait is added here.
		/// </summary>
		public override void TriggerEffect(WorkerSlot workerSlot)
		{
			if (!(workerSlot is StudentSlot) || workerSlot.Villager == null || (workerSlot as StudentSlot).LinkedMentorSlot.Villager == null)
			{
				return;
			}
			List<Trait> list = new List<Trait>();
			List<Trait> list2 = new List<Trait>();
			StudentSlot studentSlot = workerSlot as StudentSlot;
			foreach (Trait value in studentSlot.LinkedMentorSlot.Villager.TraitsOwner.Traits.Values)
			{
				if (value.IsEducational && studentSlot.Villager.TraitsOwner.CanAddTrait(value))
				{
					list2.Add(value);
				}
			}
			foreach (Trait value2 in studentSlot.Villager.TraitsOwner.Traits.Values)
			{
				if (value2.IsEducational && value2.HasBeenLearned)
				{
					list.Add(value2);
				}
			}
			if (!list2.Any())
			{
				TPSingleton<TownManager>.Instance.MentoringOwner.Log("LearnTraitFromMentorEffect, can't add a new trait from mentor, " + studentSlot.LinkedMentorSlot.Villager.Id + " can't give new traits to " + studentSlot.Villager.Id + ".");
			}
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
