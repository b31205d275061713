/*
 * A neighbour slot for recruitment that adds a reroll budget and relays the neighbour's
 * MustBeReset flag. The budget is refilled from the recruitment settings on Init and on each Reset
 * while a neighbour is bound. Each Reroll spends one reroll to reset the neighbour and raise
 * OnNeighbourRerolled. Recruiting first counts a use on the neighbourhood recruitment system.
 * Saving stores the flag, the remaining rerolls and the villager id; loading finds the matching
 * neighbour in the recruitment pool, or else any neighbour whose villager fits the slot.
 */
namespace Kingdom.Run.Neighbourhood.Neighbour
{
    using System;
    using Framework.Save;
    using Kingdom.Run.Villager;
    using TPLib;
    using UnityEngine;

    [Serializable]
    public class RecruitmentSlot : NeighbourSlot
    {
        public event System.Action OnNeighbourRerolled = delegate { };

        public RecruitmentSlot(Neighbour newNeighbour = null) : base(newNeighbour)
        {
        }

        public bool MustBeReset
        {
            get
            {
                // With no neighbour bound this reports false.
                if (Neighbour == null)
                    return false;

                return Neighbour.MustBeReset;
            }
        }
        public bool HasReroll
            => RerollAvailableCount > 0;
        public int RerollAvailableCount { get; set; }
        public RecruitmentNeighbour RecruitmentNeighbour
            => Neighbour as RecruitmentNeighbour;

        public override NeighbourSlot CreateInstance(Neighbour neighbour)
        {
            return new RecruitmentSlot(neighbour);
        }

        public override void Init()
        {
            RefillRerollAvailableCount();
        }

        public override Run.Villager.Villager Recruit()
        {
            // The use is counted even when no neighbour is bound and the base call returns null.
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.IncreaseUsesCount();
            return base.Recruit();
        }

        public override void Reset()
        {
            // With no neighbour bound, the rerolls are not refilled and nothing is reset.
            if (Neighbour != null)
            {
                RefillRerollAvailableCount();
                Neighbour.Reset();
            }
        }

        public void RefillRerollAvailableCount()
        {
            RerollAvailableCount = TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.RecruitmentSettings.RerollAvailableAtStart;
        }

        public void Reroll()
        {
            // Example: with 2 rerolls left, two calls reset the neighbour twice and leave 0, and a
            // third call does nothing. A reroll is spent even when no neighbour is bound.
            if (HasReroll)
            {
                Neighbour?.Reset();
                this.RerollAvailableCount--;
                this.OnNeighbourRerolled?.Invoke();
            }
        }

        protected override void CheckNeighbourResetted()
        {
            UpdateVillagerFromNeighbour();
            // Any reset, including one from a reroll, clears the flag. The bound neighbour must be
            // a RecruitmentNeighbour for this call.
            RecruitmentNeighbour.ChangeMustBeReset(false);
            TriggerOnNeighbourResetted();
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            RecruitmentSlotSerialized serializedAsExpected = serializedData as RecruitmentSlotSerialized;
           
            if (serializedAsExpected.VillagerId != null)
            {
                // Matches on the saved villager id; if nothing matches, ChangeNeighbour receives
                // null and the slot is emptied.
                ChangeNeighbour(TPSingleton<NeighbourhoodManager>.Instance.NeighbourOwner.RecruitmentPool.Neighbours.Find(neighbour => neighbour.Villager.Id == serializedAsExpected.VillagerId));
            }
            else
            {
                // With no saved id, the first pool neighbour whose villager fits this slot's
                // profile is bound instead.
                Neighbour neighbour = TPSingleton<NeighbourhoodManager>.Instance.NeighbourOwner.RecruitmentPool.Neighbours.Find(neighbour => neighbour.Villager != null && CanPopulate(neighbour.Villager));
                if (neighbour != null)
                {
                    ChangeNeighbour(neighbour);
                }
                TPSingleton<NeighbourhoodManager>.Instance.LogWarning("NeighbourSlot deserialize, neighbour not found ! try to get another neighbour matching villager profile");
            }

            // Restores the saved count rather than refilling it from the settings.
            RerollAvailableCount = serializedAsExpected.RerollCount;
            // Applied only when the lookup above found a RecruitmentNeighbour; a failed lookup
            // leaves it null.
            RecruitmentNeighbour?.ChangeMustBeReset(serializedAsExpected.MustBeReset);
        }

        public override ISerializedData Serialize()
        {
            return new RecruitmentSlotSerialized()
            {
                MustBeReset = MustBeReset,
                RerollCount = RerollAvailableCount,
                VillagerId = (Neighbour?.Villager != null ? Neighbour.Villager.Id : null),
            };
        }

        public class RecruitmentSlotSerialized : NeighbourSlotSerialized
        {
            public bool MustBeReset { get; set; }
            public int RerollCount { get; set; }
        }
    }
}
