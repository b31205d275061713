/*
 * Ends the player's current dating, with the wedding-refusal stop reason, when the villager in the
 * configured actor slot is part of DatingSpace's potential couple. Otherwise nothing changes and
 * the outcome is only logged: at Important level when the event was forced, and as a verbose
 * warning when it was not. The description makes the same check and names the couple only in the
 * dating case.
 */
namespace Kingdom.Run.TownEvent.EventEffect
{
    using Kingdom.Run.Couple;
    using Kingdom.Run.Town;
    using Kingdom.Run.TownEvent;
    using Kingdom.Run.TownEvent.EventEffect;
    using TPLib;
    using TPLib.Localization;
    using TPLib.Log;
    using UnityEngine;
    using UnityEngine.Serialization;
    using System;

    [Serializable]
    public class StopDatingEventEffect : EventEffect
    {
        [SerializeField]
        private ActorId stopDatingActorId;

        public override EventTooltipCategory TooltipCategory => EventTooltipCategory.Social;

        /// <summary>
        /// Can be null, because GetDescriptionLoca returns null when the slot is empty or when the
        /// villager is not in the potential couple.
        /// </summary>
        public override string DescriptionLoca => this.GetDescriptionLoca();

        public override void Copy(EventEffect effectToCopy)
        {
            var eventEffect = effectToCopy as StopDatingEventEffect;
            this.stopDatingActorId = eventEffect.stopDatingActorId;
        }

        public override EventEffect CreateInstance()
        {
            return new StopDatingEventEffect();
        }

        public override void Init()
        {

        }

        public override void TriggerEffect()
        {
            var villagerSlot = this.Event.Slots[stopDatingActorId];
            // A missing or vacant slot cancels the effect before DatingSpace is consulted.
            if (villagerSlot == null || villagerSlot.Villager == null)
            {
                TownManager.Instance.EventOwner.LogWarning($"The StopDatingEventEffect was canceled because the target slot {this.stopDatingActorId} is empty. Was the event force triggered?",
                    CLogLevel.Verbose);
                return;
            }

            // Both guards are needed: DatingSpace may have no instance, and an instance may have
            // no potential couple.
            if (DatingSpace.Instance?.PotentialCouple != null && DatingSpace.Instance.PotentialCouple.IsInCouple(villagerSlot.Villager))
            {
                DatingSpace.Instance.StopSeducing(DatingStopReason.PlayerRefusingWedding);
            }
            else if (this.Event.WasForced)
            {
                // For a forced event, a villager who is not dating is logged only at Important
                // level; without forcing, the same case is logged as a warning.
                TownManager.Instance.EventOwner.Log($"The StopDatingEventEffect was canceled because the target villager {villagerSlot.Villager.Id} ({stopDatingActorId}) is not dating, the event was forced.", CLogLevel.Important);
            }
            else
            {
                TownManager.Instance.EventOwner.LogWarning($"The StopDatingEventEffect was canceled because the target villager {villagerSlot.Villager.Id} ({stopDatingActorId}) is not dating but the event was NOT forced.", CLogLevel.Verbose);
            }
        }

        private bool ShowActorIdError()
        {
            // Reports whether the actor id is still ActorId.None.
            return this.stopDatingActorId == ActorId.None;
        }

        private string GetDescriptionLoca()
        {
            var villagerSlot = this.Event.Slots[stopDatingActorId];
            if (villagerSlot == null || villagerSlot.Villager == null)
            {
                TownManager.Instance.EventOwner.LogWarning($"The StopDatingEventEffect was canceled because the target slot {this.stopDatingActorId} is empty. Was the event force triggered?",
                    CLogLevel.Verbose);
                return null;
            }

            if (DatingSpace.Instance?.PotentialCouple != null && DatingSpace.Instance.PotentialCouple.IsInCouple(villagerSlot.Villager))
            {
                // Formats DescriptionKey with the couple's Owner first name and then Partner first
                // name, rather than with the slot villager alone.
                var formattedTextKey = Localizer.Format(this.DescriptionKey, [DatingSpace.Instance.PotentialCouple.Owner.Identity.FirstName, DatingSpace.Instance.PotentialCouple.Partner.Identity.FirstName]);

                return formattedTextKey;
            }

            return null;
        }
    }
}
