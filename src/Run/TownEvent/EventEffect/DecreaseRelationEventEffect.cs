/*
 * Lowers the social relation between the villagers in two actor slots by levelsLost levels. Both
 * directions of the relation are lowered. The description previews the resulting level. When the
 * relation would reach 0, the description switches to a separate "remove relation" text key.
 * Triggering requires both slots to be filled and the first villager to have a relation with the
 * second; any failed check logs a warning and changes nothing.
 */
using System;
using Framework;
using Kingdom.Run.Town;
using UnityEngine;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.SocialRelation;
using TPLib;
using Sirenix.OdinInspector;
using TPLib.Localization;

namespace Kingdom.Run.TownEvent.EventEffect
{
	[Serializable]
	public class DecreaseRelationEventEffect : EventEffect
	{
		public static class Constants
		{
			/// <summary>
			/// Description key used when the preview level reaches 0, in place of the type-derived
			/// DescriptionKey.
			/// </summary>
			public const string RemoveRelationEventEffectDescriptionKey = "EventEffect_Description_RemoveRelationEventEffect";
		}
		
		[SerializeField]
		private ActorId firstActorId;
		[SerializeField]
		private ActorId secondActorId;
		/// <summary>
		/// Number of decrease steps applied to each direction of the relation, 1..10.
		/// </summary>
		[SerializeField]
		[Range(1, 10)]
		private int levelsLost = 1;
		
		public override EventTooltipCategory TooltipCategory => EventTooltipCategory.Social;
		
		public override string DescriptionLoca
		{
			get
			{
				Villager.Villager villagerA = Event.GetVillagerFromActorId(firstActorId);
				Villager.Villager villagerB = Event.GetVillagerFromActorId(secondActorId);

				// Before both actors are bound, only the plain localized text is shown.
				if (villagerA == null || villagerB == null)
				{
					return Localizer.Get(DescriptionKey);
				}

				// The relation is read from the first villager's side only.
				Relation relationConcerned = villagerA.SocialRelations.GetRelationWith(villagerB);

				string result;
				if (relationConcerned != null)
				{
					// Level 3 with 1 lost previews 2 and uses DescriptionKey. Level 2 with 5 lost
					// clamps to 0, which picks the remove key and shows the current level 2
					// instead of 0.
					var level = Mathf.Max(0, relationConcerned.Level - levelsLost);
					result = Localizer.Format(level > 0 ? DescriptionKey : Constants.RemoveRelationEventEffectDescriptionKey,
						Localizer.Get(relationConcerned.GetVillager().TraitsOwner.GetTrait(relationConcerned.TraitId).NameLocaKey),
						level == 0 ? relationConcerned.Level : level,
						relationConcerned.LevelMax,
						Localizer.Get($"SocialRelation_Type_{relationConcerned.Category}"));
				}
				else
				{
					return Localizer.Get(DescriptionKey);
				}

				// Villager placeholders in the localized text are filled with the two villagers,
				// first then second.
				return TextFormattingManager.Instance.Format(result, villagerA, villagerB);
			}
		}

		public override void Copy(EventEffect effectToCopy)
		{
			DecreaseRelationEventEffect decreaseRelationEventEffect = (DecreaseRelationEventEffect) effectToCopy;
			firstActorId = decreaseRelationEventEffect.firstActorId;
			secondActorId = decreaseRelationEventEffect.secondActorId;
			levelsLost = decreaseRelationEventEffect.levelsLost;
		}

		public override EventEffect CreateInstance() => new DecreaseRelationEventEffect();

		public override void Init() { }

		public override void TriggerEffect()
		{
			EventSlot firstSlot = Event.Slots[firstActorId];

			if (firstSlot == null || firstSlot.Villager == null)
			{
				TownManager.Instance.EventOwner.LogWarning(
					$"The {nameof(DecreaseRelationEventEffect)} was canceled because the target slot {firstActorId} is empty. Was the event force triggered?",
					forceDisplay: false);
				return;
			}

			EventSlot secondSlot = Event.Slots[secondActorId];

			if (secondSlot == null || secondSlot.Villager == null)
			{
				TownManager.Instance.EventOwner.LogWarning(
					$"The {nameof(DecreaseRelationEventEffect)} was canceled because the target slot {secondActorId} is empty. Was the event force triggered?",
					forceDisplay: false);
				return;
			}

			// Only the first villager's relation toward the second is checked before both
			// directions are decreased.
			if (!firstSlot.Villager.SocialRelations.HasARelationWith(secondSlot.Villager))
			{
				TownManager.Instance.EventOwner.LogWarning(
					$"The {nameof(DecreaseRelationEventEffect)} was canceled because {firstSlot.Villager.Id} and {secondSlot.Villager.Id} don't have a relation. Was the event force triggered?",
					forceDisplay: false);
				return;
			}

			// Each step decreases both directions once. true is passed only on the first
			// villager's final step; every other call gets false.
			for (int i = 0; i < levelsLost; i++)
			{
				firstSlot.Villager.SocialRelations.DecreaseRelation(secondSlot.Villager, i == levelsLost - 1);
				secondSlot.Villager.SocialRelations.DecreaseRelation(firstSlot.Villager, false);
			}
		}

		#region Odin

		/// <summary>
		/// True while either actor id is left at None.
		/// </summary>
		private bool ShowActorIdError() => firstActorId == ActorId.None || secondActorId == ActorId.None;

		#endregion
	}
}
