/*
 * Raises the social relation between the villagers in two actor slots by levelsAdded levels,
 * growing both directions. The description previews the resulting level, capped at the relation's
 * maximum, with the trait name, the maximum and the relation category. Triggering needs both slots
 * filled and the first villager to have a relation with the second. A failed check logs a warning
 * without display and leaves the relation unchanged.
 */
using System;
using Framework;
using Kingdom.Run.Town;
using UnityEngine;
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.Villager.SocialRelation;
using TPLib.Localization;
using Sirenix.OdinInspector;

namespace Kingdom.Run.TownEvent.EventEffect
{
    [Serializable]
    public class GrowRelationEventEffect : Kingdom.Run.TownEvent.EventEffect.EventEffect
    {
        [SerializeField]
        private ActorId firstActorId;
        [SerializeField]
        private ActorId secondActorId;
        [SerializeField]
        [Range(1, 10)]
        private int levelsAdded = 1;

        public override EventTooltipCategory TooltipCategory => EventTooltipCategory.Social;

        public override string DescriptionLoca
        {
            get
            {
                Villager.Villager villagerA = Event.GetVillagerFromActorId(firstActorId);
                Villager.Villager villagerB = Event.GetVillagerFromActorId(secondActorId);

                // With either actor unbound, only the plain localized text is returned.
                if (villagerA == null || villagerB == null)
                {
                    return Localizer.Get(DescriptionKey);
                }
                
                // The preview reads the relation from the first villager toward the second.
                Relation relationConcerned = villagerA.SocialRelations.GetRelationWith(villagerB);

                string result;
                if (relationConcerned != null)
                {
                    // The preview is capped at LevelMax: level 4 plus 3 with a maximum of 5 shows
                    // 5, while level 1 plus 2 shows 3.
                    var level = Mathf.Min(relationConcerned.Level + levelsAdded, relationConcerned.LevelMax);
                    result = Localizer.Format(DescriptionKey,
                        Localizer.Get(relationConcerned.GetVillager().TraitsOwner.GetTrait(relationConcerned.TraitId).NameLocaKey),
                        level,
                        relationConcerned.LevelMax,
                        Localizer.Get($"SocialRelation_Type_{relationConcerned.Category}"));
                }
                else
                {
                    return Localizer.Get(DescriptionKey);
                }

                // Placeholders for the two villagers are filled in first-then-second order.
                return TextFormattingManager.Instance.Format(result, villagerA, villagerB);
            }
        }

        public override void Copy(EventEffect effectToCopy)
        {
            GrowRelationEventEffect growRelationEventEffect = (GrowRelationEventEffect)effectToCopy;
            this.firstActorId = growRelationEventEffect.firstActorId;
            this.secondActorId = growRelationEventEffect.secondActorId;
            this.levelsAdded = growRelationEventEffect.levelsAdded;
        }

        public override EventEffect CreateInstance() => new GrowRelationEventEffect();

        public override void Init() { }

        public override void TriggerEffect()
        {
            // A missing or empty first slot stops the effect before the second slot is read.
            EventSlot firstSlot = Event.Slots[firstActorId];

            if (firstSlot == null || firstSlot.Villager == null)
            {
                TownManager.Instance.EventOwner.LogWarning($"The {nameof(GrowRelationEventEffect)} was canceled because the target slot {firstActorId} is empty. Was the event force triggered?",
                    forceDisplay: false);
                return;
            }

            EventSlot secondSlot = Event.Slots[secondActorId];

            if (secondSlot == null || secondSlot.Villager == null)
            {
                TownManager.Instance.EventOwner.LogWarning($"The {nameof(GrowRelationEventEffect)} was canceled because the target slot {secondActorId} is empty. Was the event force triggered?",
                    forceDisplay: false);
                return;
            }

            // Only the first villager's side is checked before both sides are grown.
            if (!firstSlot.Villager.SocialRelations.HasARelationWith(secondSlot.Villager))
            {
                TownManager.Instance.EventOwner.LogWarning($"The {nameof(GrowRelationEventEffect)} was canceled because {firstSlot.Villager.Id} and {secondSlot.Villager.Id} don't have a relation. Was the event force triggered?",
                    forceDisplay: false);
                return;
            }

            // Each step grows both directions once. true goes only to the first villager's final
            // call, and every other call gets false.
            for (int i = 0; i < levelsAdded; i++)
            {
                firstSlot.Villager.SocialRelations.GrowRelation(secondSlot.Villager, i == levelsAdded-1);
                secondSlot.Villager.SocialRelations.GrowRelation(firstSlot.Villager, false);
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
