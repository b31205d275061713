/*
 * Marries two villagers taken from the event's actor slots, and builds the effect's description,
 * which sometimes includes a housing warning. TriggerEffect checks both slots first. It then sends
 * the player's dating couple to the couple-based TryMarry overload and any other pair to the
 * villager-based one. The description is rebuilt on every read of DescriptionLoca from the current
 * slot occupants and their houses.
 */
namespace Kingdom.Run.TownEvent.EventEffect
{
    using Kingdom.Run.Couple;
    using Kingdom.Run.Town;
    using System.Text;
    using TPLib;
    using TPLib.Localization;
    using TPLib.Log;
    using UnityEngine;
    using UnityEngine.Serialization;

    [System.Serializable]
    public class MarryEventEffect : EventEffect
    {
        /// <summary>
        /// Actor slot key of the first spouse; Copy transfers it and secondtMarryActorId into the
        /// runtime clone.
        /// </summary>
        [SerializeField]
        private ActorId firstMarryActorId;

        [SerializeField]
        private ActorId secondtMarryActorId;

        public override EventTooltipCategory TooltipCategory => EventTooltipCategory.Social;

        /// <summary>
        /// Computed each time it is read, so it reflects whichever villagers are in the slots at
        /// that moment.
        /// </summary>
        public override string DescriptionLoca => this.GetEventEffectData();

        private string GetEventEffectData()
        {
            var textDescriptionLoca = Localizer.Get(DescriptionKey);
            var completeEffectDescription = new StringBuilder();
            completeEffectDescription.AppendLine(textDescriptionLoca);

            // The description expects both slots to hold villagers; unlike TriggerEffect, it makes
            // no empty-slot check here.
            var firstVillager = this.Event.Slots[this.firstMarryActorId].Villager;
            var secondVillager = this.Event.Slots[this.secondtMarryActorId].Villager;

            MarriedCoupleMerger.GetHouseData(firstVillager, out var firstVillagerHasHouse, out var firstVillagerHouseMaxSlots);
            // Each villager's house capacity is tested against the other villager's number of
            // children.
            bool hasEnoughPlaceFirst = MarriedCoupleMerger.IsThereEnoughSlotsInHouse(firstVillagerHouseMaxSlots, secondVillager.Family.Children.Count);

            MarriedCoupleMerger.GetHouseData(secondVillager, out var secondVillagerHasHouse, out var secondVillagerhouseMaxSlots);
            bool hasEnoughPlaceSecond = MarriedCoupleMerger.IsThereEnoughSlotsInHouse(secondVillagerhouseMaxSlots, firstVillager.Family.Children.Count);

            // MarriedCoupleMerger's warning text is appended only when none of these six checks
            // holds; otherwise the plain description is returned.
            bool villagerCantMove = firstVillager.Family.IsHomeless || !firstVillagerHasHouse || hasEnoughPlaceFirst ||
                secondVillager.Family.IsHomeless || !secondVillagerHasHouse || hasEnoughPlaceSecond;

            if (villagerCantMove)
            {
                // Both first names are passed as format arguments, first villager then second.
                return Localizer.Format(completeEffectDescription.ToString(), [firstVillager.Identity.FirstName, secondVillager.Identity.FirstName]);
            }

            completeEffectDescription.AppendLine();
            completeEffectDescription.Append(MarriedCoupleMerger.GetWarningTextIfNotEnoughPlaceInHouse(firstVillager, secondVillager));

            textDescriptionLoca = Localizer.Format(completeEffectDescription.ToString(), [firstVillager.Identity.FirstName, secondVillager.Identity.FirstName]);

            return textDescriptionLoca;
        }

        public override void Copy(EventEffect effectToCopy)
        {
            var eventEffect = effectToCopy as MarryEventEffect;
            this.firstMarryActorId = eventEffect.firstMarryActorId;
            this.secondtMarryActorId = eventEffect.secondtMarryActorId;
        }

        public override EventEffect CreateInstance()
        {
            return new MarryEventEffect();
        }

        public override void Init()
        {

        }

        public override void TriggerEffect()
        {
            var villagerSlot = this.Event.Slots[this.firstMarryActorId];
            // A missing or vacant slot on either side cancels the whole effect with a verbose
            // warning, before any marriage call is made.
            if (villagerSlot == null || villagerSlot.Villager == null)
            {
                TownManager.Instance.EventOwner.LogWarning($"The MarryEventEffect was canceled because the target slot {this.firstMarryActorId} is empty. Was the event force triggered?",
                    CLogLevel.Verbose);
                return;
            }

            var villagerSlot2 = this.Event.Slots[this.secondtMarryActorId];
            if (villagerSlot2 == null || villagerSlot2.Villager == null)
            {
                TownManager.Instance.EventOwner.LogWarning($"The MarryEventEffect was canceled because the target slot {this.secondtMarryActorId} is empty. Was the event force triggered?",
                    CLogLevel.Verbose);
                return;
            }

            ///-> the marriage is to the player's partner
            if (DatingSpace.Instance?.PotentialCouple != null && DatingSpace.Instance.PotentialCouple.AreInCouple(villagerSlot.Villager, villagerSlot2.Villager))
            {
                // When the two villagers are DatingSpace's potential couple, the couple object
                // itself is married. The early return keeps the villager-pair call below from
                // running a second marriage; that call passes 0 as its third argument.
                MarriedCouple.TryMarry(DatingSpace.Instance.PotentialCouple, true);
                return;
            }

            ///-> the marriage is to other villagers, not for the player
            MarriedCouple.TryMarry(villagerSlot.Villager, villagerSlot2.Villager, 0, true);
        }

        private bool ShowActorIdError()
        {
            // Reports whether either actor id is still ActorId.None.
            return this.firstMarryActorId == ActorId.None || this.secondtMarryActorId == ActorId.None;
        }
    }
}
