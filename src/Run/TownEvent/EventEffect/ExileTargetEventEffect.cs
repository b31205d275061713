/*
 * Exiles the villager in the event's target slot when that villager can be exiled. If the slot is
 * empty it logs an error; if the villager cannot be exiled, the log level depends on whether the
 * event was forced.
 */
using System;
using Kingdom.Application.Localisation;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;

namespace Kingdom.Run.TownEvent.EventEffect
{
	[Serializable]
	public class ExileTargetEventEffect : ActorTargetEventEffect
	{
		public override string DescriptionLoca => Localizer.Get(DescriptionKey);

		public override Kingdom.Run.TownEvent.EventEffect.EventEffect CreateInstance() =>
            new ExileTargetEventEffect();

		public override void TriggerEffect()
		{
			base.TriggerEffect();
			// An empty target slot logs an error and stops the effect.
			if (TargetSlot.Villager == null)
			{
				TownManager.Instance.EventOwner.LogError(
					$"The {nameof(ExileTargetEventEffect)} was canceled because the target slot {ActorTargetId} is empty. Was the event force triggered?");
				return;
			}
			if (TargetSlot.Villager.CanExile)
			{
				TargetSlot.Villager.Exile();
				return;
			}

			// When CanExile is false, a forced event gets a plain log entry and an unforced one
			// gets an error.
			if (Event.WasForced)
			{
				TownManager.Instance.EventOwner.Log(
					$"The {nameof(ExileTargetEventEffect)} was canceled because the target villager {TargetSlot.Villager.Id} is already exiled, the event was forced.");
			}
			else
			{
				TownManager.Instance.EventOwner.LogError(
					$"The {nameof(ExileTargetEventEffect)} was canceled because the target villager {TargetSlot.Villager.Id} is already exiled but the event was NOT forced.");
			}
		}
	}
}
