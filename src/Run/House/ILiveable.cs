/*
 * Contract for a home that holds one family in an owner slot, a partner slot and child slots. It
 * raises events when its family, its contents or its size change. The checks CanMoveIn, CanMoveOut
 * and CanHostChildren are separate from ChangeFamily, which performs the change.
 */
using System;
using Kingdom.Run.Family;
using Kingdom.Run.Villager;

namespace Kingdom.Run.House
{
    public interface ILiveable
    {
        Kingdom.Run.Family.Family Family { get; }

        int Size { get; }

        int Priority { get; }

        ILiveableSlot OwnerSlot     { get; }
        ILiveableSlot PartnerSlot   { get; }
        ILiveableSlot[] ChildSlots  { get; }

        bool IsEmpty { get; }

        /// <summary>
        /// OnFamilyChanged passes a family, while the other two events carry no data.
        /// </summary>
        event Action<Family.Family> OnFamilyChanged;
        event Action OnThisLiveableChanged;

        event Action OnLiveableSizeChanged;

        ILiveableSlot[] GetEmptyChildSlots();

        /// <summary>
        /// Besides the yes or no answer, it returns through out parameters a potential orphan count
        /// and a list of orphans for the given children.
        /// </summary>
        public bool CanHostChildren(System.Collections.Generic.List<Villager.Villager> children,
                                        out int                                        potentialOrphanAmount,
                                        out System.Collections.Generic.List<Villager.Villager> orphans);

        public bool CanMoveIn(Villager.Villager villager);

        public bool CanMoveIn(Family.Family family);

        public bool CanMoveOut();

        void ChangeFamily(Family.Family newFamily);

        /// <summary>
        /// The two flags choose whether the linked popup opens and whether the move is a teleport.
        /// </summary>
        public void GoToLiveable(bool openLinkedPopup, bool teleport);

        public void OnLiveableChildSlotUnlocked();

        public int GetEmptyChildSlotCount();
    }
}
