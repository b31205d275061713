/*
 * A mentoring effect that may give a mentor one configured trait, with a chance that depends on
 * how many students the mentor currently has. TriggerEffect finds the student group, reads the
 * current student count, looks that count up in the chancesPerStudentNb table and then rolls.
 * GetProductionEffectData does the same lookup without rolling or logging and reports the chance
 * and the count for display. The student group is looked up on the building first, then on the
 * slot itself when the slot implements ICanHaveStudents. Nothing is saved: Serialize returns null
 * and Deserialize does nothing.
 */
using System;
using Framework.Save;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.Trait.TraitEffect;
using Kingdom.Run.Villager.TraitSource;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Building.Mentoring
{
	[Serializable]
	public class AddTraitFromStudentsNbEffect : BuildingMentoringEffect, ISerializable, IProductionEffectDataContainer
	{
		public static class Constants
		{
			public const string Id = "AddTraitFromStudentsNb";
		}

		[SerializeField]
		private DataSpriteDictionary traitAvailableIcons;

		[SerializeField]
		private Sprite traitIconFallback;

		[SerializeField]
		private Trait traitToAdd;

		[SerializeField]
		private StudentsChances[] chancesPerStudentNb;

		[SerializeField]
		private TraitSourceTemplate traitSourceTemplate;

		/// <summary>
		/// Fills the base DescriptionKey ("Mentoring_Effect_Description_" plus Id) with the
		/// localized name of the trait to add.
		/// </summary>
		public override string DescriptionLoca => Localizer.Format(DescriptionKey, Localizer.Get(traitToAdd.NameLocaKey));

		public override string Id => "AddTraitFromStudentsNb";

		public Trait TraitToAdd => traitToAdd;

		/// <summary>
		/// Replaces the base override-flag logic: the icon registered under the trait's id is used,
		/// and the fallback sprite only when the lookup returns null.
		/// </summary>
		public override Sprite TooltipSprite
		{
			get
			{
				Sprite icon = traitAvailableIcons.GetSpriteById(traitToAdd.Id);
				if (icon == null)
				{
					icon = traitIconFallback;
				}
				return icon;
			}
		}

		public override void Init()
		{
		}

		/// <summary>
		/// Returns without effect when the slot is empty or no trait is set, and also before any
		/// roll when the villager cannot take the trait.
		/// </summary>
		public override void TriggerEffect(WorkerSlot workerSlot)
		{
			if (workerSlot.Villager != null && traitToAdd != null)
			{
				if (!workerSlot.Villager.TraitsOwner.CanAddTrait(traitToAdd))
				{
					return;
				}
				// The building's group is tried first; the slot's own StudentSlotGroup is the
				// second source, used only when the building returns null.
				StudentSlotGroup studentSlotGroup = workerSlot.Building.GetStudentSlotGroup(workerSlot);
				if (studentSlotGroup == null)
				{
					ICanHaveStudents canHaveStudents = workerSlot as ICanHaveStudents;
					if (canHaveStudents != null)
					{
						studentSlotGroup = canHaveStudents.StudentSlotGroup;
					}
				}
				if (studentSlotGroup == null)
				{
					TPSingleton<TownManager>.Instance.MentoringOwner.Log("AddTraitFromStudentsNbEffect, group of students not found for worker: " + workerSlot.Villager.Id + ".", CLogLevel.Error, false, false);
					return;
				}
				int currentStudentNb = studentSlotGroup.GetCurrentStudentNb();
				if (currentStudentNb > 0)
				{
					bool chancesFound = false;
					float addChance = 0f;
					// The loop does not stop at a match, so when two entries share a student count
					// the later one wins. For example, with 2 students and entries {1: 0.1, 2:
					// 0.25}, the chance is 0.25.
					for (int i = 0; i < chancesPerStudentNb.Length; i++)
					{
						if (currentStudentNb == chancesPerStudentNb[i].StudentsNb)
						{
							chancesFound = true;
							addChance = chancesPerStudentNb[i].ChancesPercent;
						}
					}
					if (!chancesFound)
					{
						TPSingleton<TownManager>.Instance.MentoringOwner.Log($"AddTraitFromStudentsNbEffect, failed to find chances nb, no % found for {currentStudentNb} students !", CLogLevel.Error, false, false);
						return;
					}
					// The chance is compared with a roll in 0..1, so it works as a fraction: 0.25
					// passes about a quarter of the rolls, while a value of 1 or more passes every
					// roll.
					if (UnityEngine.Random.Range(0f, 1f) < addChance)
					{
						TraitSource traitSource = null;
						// When no template is set, or the template has no source, null is passed
						// to AddTraits as the source.
						if (traitSourceTemplate != null && traitSourceTemplate.HasTraitSource)
						{
							traitSource = traitSourceTemplate.GetTraitSourceInstance();
						}
						TPSingleton<TownManager>.Instance.MentoringOwner.Log("AddTraitFromStudentsNbEffect succeeded to add the trait " + traitToAdd.Id + " to " + workerSlot.Villager.Id + ".");
						workerSlot.Villager.TraitsOwner.AddTraits(new Trait[1] { traitToAdd }, false, false, false, true, traitSource);
					}
				}
				else
				{
					// A trigger with zero students is logged as an error and skips the roll.
					TPSingleton<TownManager>.Instance.MentoringOwner.Log("AddTraitFromStudentsNbEffect, shouldn't have triggered, " + workerSlot.Villager.Id + " has no students !.", CLogLevel.Error, false, false);
				}
			}
		}

		/// <summary>
		/// Returns exactly one entry in every case. A missing group counts as 0 students, and a
		/// count with no table entry gives a chance of 0. Neither case is logged here.
		/// </summary>
		public ProductionEffectData[] GetProductionEffectData(WorkerSlot workerSlot, Building building, bool conditionsHaveBeenMet)
		{
			float addChance = 0f;
			StudentSlotGroup studentSlotGroup = workerSlot.Building.GetStudentSlotGroup(workerSlot);
			if (studentSlotGroup == null)
			{
				ICanHaveStudents canHaveStudents = workerSlot as ICanHaveStudents;
				if (canHaveStudents != null)
				{
					studentSlotGroup = canHaveStudents.StudentSlotGroup;
				}
			}
			int currentStudentNb = studentSlotGroup?.GetCurrentStudentNb() ?? 0;
			if (currentStudentNb > 0)
			{
				for (int i = 0; i < chancesPerStudentNb.Length; i++)
				{
					if (currentStudentNb == chancesPerStudentNb[i].StudentsNb)
					{
						addChance = chancesPerStudentNb[i].ChancesPercent;
					}
				}
			}
			MentorTraitProductionEffectData mentorTraitProductionEffectData = new MentorTraitProductionEffectData(addChance, traitToAdd);
			mentorTraitProductionEffectData.StudentNb = currentStudentNb;
			return new ProductionEffectData[1] { mentorTraitProductionEffectData };
		}

		/// <summary>
		/// The effect keeps no runtime state, so there is nothing to restore.
		/// </summary>
		public override void Deserialize(ISerializedData serializedData)
		{
		}

		public override ISerializedData Serialize()
		{
			return null;
		}
	}
}
