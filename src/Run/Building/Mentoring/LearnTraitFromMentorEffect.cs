/*
 * A student-slot effect that collects two lists. The first holds the mentor traits that are
 * educational and that the student can take. The second holds the student's educational traits
 * marked as learned. It logs when the mentor has nothing teachable. The formula is initialized in
 * Init, and nothing is saved.
 */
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

		/// <summary>
		/// The description is filled with the short styled localized name of linkedStatRangeBonus.
		/// </summary>
		public override string DescriptionLoca => Localizer.Format(DescriptionKey, linkedStatRangeBonus.StylizedSmallLocalizedName);

		public override string Id => "LearnTraitFromMentor";

		public override void Init()
		{
			formula.Init();
		}

		public override void TriggerEffect(WorkerSlot workerSlot)
		{
			// Returns unless the slot is a student slot with both a student and a mentor villager.
			if (!(workerSlot is StudentSlot) || workerSlot.Villager == null || (workerSlot as StudentSlot).LinkedMentorSlot.Villager == null)
			{
				return;
			}
			List<Trait> learnedTraits = new List<Trait>();
			List<Trait> teachableTraits = new List<Trait>();
			StudentSlot studentSlot = workerSlot as StudentSlot;
			foreach (Trait mentorTrait in studentSlot.LinkedMentorSlot.Villager.TraitsOwner.Traits.Values)
			{
				// A mentor trait is teachable only if it is educational and the student's
				// CanAddTrait accepts it.
				if (mentorTrait.IsEducational && studentSlot.Villager.TraitsOwner.CanAddTrait(mentorTrait))
				{
					teachableTraits.Add(mentorTrait);
				}
			}
			foreach (Trait studentTrait in studentSlot.Villager.TraitsOwner.Traits.Values)
			{
				if (studentTrait.IsEducational && studentTrait.HasBeenLearned)
				{
					learnedTraits.Add(studentTrait);
				}
			}
			// An empty teachable list is only logged as information, not as an error.
			if (!teachableTraits.Any())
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
