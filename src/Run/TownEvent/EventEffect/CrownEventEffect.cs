/*
 * Tries to crown the villager in the configured actor slot through the castle. The description is
 * formatted with that villager when the slot resolves to one; otherwise it falls back to the raw
 * localized text.
 */
using System;
using Framework;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using UnityEngine;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Localization;

namespace Kingdom.Run.TownEvent.EventEffect
{
	[Serializable]
	public class CrownEventEffect : Kingdom.Run.TownEvent.EventEffect.EventEffect
	{
		[SerializeField]
		private ActorId potentialSovereignActorId;

		public override string DescriptionLoca
		{
			get
			{
				Villager.Villager sovereign = Event.GetVillagerFromActorId(potentialSovereignActorId);

				// When no villager is bound yet, the text is returned without villager formatting.
				return sovereign == null
					? Localizer.Get(DescriptionKey)
					: TextFormattingManager.Instance.Format(Localizer.Get(DescriptionKey), sovereign);
			}
		}


		public override void Copy(Kingdom.Run.TownEvent.EventEffect.EventEffect effectToCopy)
		{
			CrownEventEffect crownEventEffect = (CrownEventEffect) effectToCopy;
			potentialSovereignActorId = crownEventEffect.potentialSovereignActorId;
		}

		public override Kingdom.Run.TownEvent.EventEffect.EventEffect CreateInstance() =>
			new CrownEventEffect();

		public override void Init() { }

		public override void TriggerEffect()
		{
			// The slot is looked up by actor id. A missing slot or a slot without a villager stops
			// the effect with a warning.
			EventSlot sovereignSlot = Event.Slots[potentialSovereignActorId];

			if (sovereignSlot == null || sovereignSlot.Villager == null)
			{
				TownManager.Instance.EventOwner.LogWarning(
					$"The {nameof(CrownEventEffect)} was canceled because the target slot {potentialSovereignActorId} is empty. Was the event force triggered?",
					forceDisplay: false);
				return;
			}

			// The Try call goes to the castle, which receives the villager.
			TownManager.Instance.BuildingOwner.Castle.TryCrownVillager(sovereignSlot.Villager);
		}

		#region Odin

		/// <summary>
		/// Returns true while the actor id is still left at None.
		/// </summary>
		private bool ShowActorIdError() => potentialSovereignActorId == ActorId.None;

		#endregion
	}
}
