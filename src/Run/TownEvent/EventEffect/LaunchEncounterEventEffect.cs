/*
 * Starts a social encounter, either between the villagers in two configured actor slots or, by
 * passing null for both, between villagers the encounter owner chooses. The header on the first id
 * states the rule: leave both ids None for random villagers, or fill both.
 */
using System;
using Framework;
using Kingdom.Run.Town;
using UnityEngine;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Villager.SocialRelation;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Localization;

namespace Kingdom.Run.TownEvent.EventEffect
{
    [Serializable]
    public class LaunchEncounterEventEffect : Kingdom.Run.TownEvent.EventEffect.EventEffect
    {
        [SerializeField, Header("Both slot actor id must be None for 2 random villagers. Else both must be filled.")]
        private ActorId firstActorId;
        [SerializeField]
        private ActorId secondActorId;

        public override EventTooltipCategory TooltipCategory => EventTooltipCategory.Social;

        public override string DescriptionLoca => Localizer.Get(DescriptionKey);

        public override void Copy(EventEffect effectToCopy)
        {
            LaunchEncounterEventEffect launchEncounterEventEffect = (LaunchEncounterEventEffect)effectToCopy;
            firstActorId = launchEncounterEventEffect.firstActorId;
            secondActorId = launchEncounterEventEffect.secondActorId;
        }

        public override EventEffect CreateInstance() => new LaunchEncounterEventEffect();

        public override void Init() { }

        public override void TriggerEffect()
        {
            // Both ids must be set and both slots must hold a villager for the named pair to be
            // used.
            if (firstActorId != ActorId.None && secondActorId != ActorId.None)
            {
                EventSlot firstSlot = Event.Slots[firstActorId];
                EventSlot secondSlot = Event.Slots[secondActorId];

                if (firstSlot != null && secondSlot != null && firstSlot.Villager != null && secondSlot.Villager != null)
                {
                    TownManager.Instance.SocialRelationOwner.LaunchEncounter(firstSlot.Villager, secondSlot.Villager);
                    return;
                }
            }

            // Also reached when the ids are set but a slot is missing or empty, so those cases
            // fall back to the null, null call.
            TownManager.Instance.SocialRelationOwner.LaunchEncounter(null, null);
        }
    }
}
