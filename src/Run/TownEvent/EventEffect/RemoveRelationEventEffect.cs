/*
 * Removes the social relation between two villagers held in the event's actor slots, and describes
 * that relation in the effect text. DescriptionLoca and HasDescription resolve the villagers
 * through Event.GetVillagerFromActorId, while TriggerEffect reads the slots directly. Removing a
 * marriage also gathers the affected villagers and notifies them through VillagerGroups once both
 * sides are removed.
 */
namespace Kingdom.Run.TownEvent.EventEffect
{
    using Kingdom.Application.Generic;
    using Kingdom.Application.Localisation;
    using Kingdom.Run.Resource;
    using Kingdom.Run.Town;
    using Kingdom.Run.TownEvent;
    using Kingdom.Run.TownEvent.EventEffect;
    using Kingdom.Run.Villager;
    using Kingdom.Run.Villager.FilterBar.VillagerGroups;
    using Kingdom.Run.Villager.SocialRelation;
    using Kingdom.Run.Villager.Trait;
    using Kingdom.Run.Villager.TraitSource;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using TPLib;
    using TPLib.Localization;
    using TPLib.Log;
    using UnityEngine;
    using UnityEngine.Serialization;

    [System.Serializable]
    public class RemoveRelationEventEffect : EventEffect
    {
        [SerializeField]
        private ActorId firstActorId;

        [SerializeField]
        private ActorId secondActorId;

        public override EventTooltipCategory TooltipCategory => EventTooltipCategory.Social;

        /// <summary>
        /// Rebuilt on each read. It falls back to the bare localized DescriptionKey when either
        /// villager is missing or when no relation links them.
        /// </summary>
        public override string DescriptionLoca
        {
            get 
            {
                Villager firstVillager = Event.GetVillagerFromActorId(firstActorId);
                Villager secondVillager = Event.GetVillagerFromActorId(secondActorId);

                if (firstVillager == null || secondVillager == null)
                {
                    return Localizer.Get(DescriptionKey);
                }

                Relation relation = firstVillager.SocialRelations.GetRelationWith(secondVillager);

                if (relation != null)
                {
                    // The format arguments are the localized name of the relation's trait, Level,
                    // LevelMax and the localized category; a Matrimony relation, for example, uses
                    // the key "SocialRelation_Type_Matrimony". The trait is looked up in the
                    // traits of relation.GetVillager().
                    string textFromLoca = Localizer.Format(DescriptionKey, [Localizer.Get(relation.GetVillager().TraitsOwner.GetTrait(relation.TraitId).NameLocaKey), relation.Level, relation.LevelMax, Localizer.Get($"{"SocialRelation_Type_"}{relation.Category}")]);
                    // The localized text then goes through TextFormattingManager with both
                    // villagers as context.
                    return TextFormattingManager.Instance.Format(textFromLoca, firstVillager, secondVillager);
                }

                return Localizer.Get(DescriptionKey); ;
            }
        }

        public override void Copy(EventEffect effectToCopy)
        {
            var eventEffect = effectToCopy as RemoveRelationEventEffect;
            firstActorId = eventEffect.firstActorId;
            secondActorId = eventEffect.secondActorId;
        }

        public override EventEffect CreateInstance()
        {
            return new RemoveRelationEventEffect();
        }

        /// <summary>
        /// True only when both villagers resolve and the first has a relation with the second,
        /// which matches the cases where DescriptionLoca gives the formatted text.
        /// </summary>
        public override bool HasDescription
        {
            get
            {
                Villager firstVillager = Event.GetVillagerFromActorId(firstActorId);
                Villager secondVillager = Event.GetVillagerFromActorId(secondActorId);

                if (firstVillager == null || secondVillager == null) 
                { 
                    return false; 
                }

                return firstVillager.SocialRelations.HasARelationWith(secondVillager);
            }
        }

        public override void Init()
        {

        }

        public override  void TriggerEffect()
        {
            Villager firstVillager = null;
            Villager secondVillager = null;

            // An empty first or second slot cancels the effect with a verbose warning before any
            // relation is touched.
            var slot = this.Event.Slots[firstActorId];
            if (slot == null || slot.Villager == null)
            {
                TownManager.Instance.EventOwner.LogWarning($"The RemoveRelationEventEffect was canceled because the target slot {this.firstActorId} is empty. Was the event force triggered?",
                    CLogLevel.Verbose);
                return;
            }
            else
            {
                firstVillager = slot.Villager;
            }

            var slot2 = this.Event.Slots[secondActorId];
            if (slot2 == null || slot2.Villager == null)
            {
                TownManager.Instance.EventOwner.LogWarning($"The RemoveRelationEventEffect was canceled because the target slot {this.secondActorId} is empty. Was the event force triggered?",
                    CLogLevel.Verbose);
                return;
            }
            else
            {
                secondVillager = slot2.Villager;
            }

            Relation relation = firstVillager.SocialRelations.GetRelationWith(secondVillager);
            // When the two villagers have no relation, the effect does nothing and logs nothing.
            if (relation == null)
            {
                return;
            }

            List<Villager> villagerToInvalidate = null;
            // For a marriage, the affected villagers are gathered before RemoveRelation runs,
            // while the relation still exists. For other categories the list stays null.
            if (relation.Category == SocialRelationOwner.EnumCategory.Matrimony)
            {
                VillagerGroups.GetAffectedVillagers(ref villagerToInvalidate, firstVillager, secondVillager);
            }

            // The relation is removed from both villagers' records; only the second call passes
            // true.
            firstVillager.SocialRelations.RemoveRelation(secondVillager);
            secondVillager.SocialRelations.RemoveRelation(firstVillager, true);

            // The families-changed callback fires only for a non-empty list and only when
            // something has subscribed.
            if (villagerToInvalidate != null && villagerToInvalidate.Count > 0)
            {
                VillagerGroups.OnFamiliesSituationChanged?.Invoke(villagerToInvalidate);
            }
        }

        private bool ShowActorIdError()
        {
            // Reports whether either actor id is still ActorId.None.
            return this.firstActorId == ActorId.None || this.secondActorId == ActorId.None;
        }
    }
}
