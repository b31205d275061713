/*
 * Decides whether the villager in an event slot may point at a target villager by checking a
 * parent–child link. The result depends on a serialized flag: the link can be required, or its
 * absence can be required. CanBeTargeting first defers to the base check, then tests whether the
 * target is either known parent of the slot villager. The Could* methods are cheap pre-filters;
 * they only reject candidates when the link is required.
 */
using Kingdom.Run.Villager;
using Sirenix.OdinInspector;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.TownEvent.EventSlotConnection
{
    [Title("Child", titleAlignment: TitleAlignments.Split)]
    [HideLabel]
    [System.Serializable]
    public class ChildEventSlotConnection : EventSlotConnection
    {
        [SerializeField] [Tooltip("If true the villager in the slot will have to be the child OF the target, if false will have to not be the child of the target (could be the child of someone else or nobody).")] private bool isChild = true;
        
        public override bool CanBeTargeting(Villager.Villager villagerInThisSlot, Villager.Villager villagerTargeted)
        {
            if (!base.CanBeTargeting(villagerTargeted, villagerInThisSlot))
                return false;

            // True only when the slot villager's parents are known and the target is either the
            // parent owner or the parent partner.
            bool checkChildrenTarget = villagerInThisSlot.Legacy.Relative.ParentsKnown && (villagerInThisSlot.Legacy.Relative.ParentPartner == villagerTargeted || villagerInThisSlot.Legacy.Relative.ParentOwner == villagerTargeted); 
            // Same as isChild == checkChildrenTarget. With isChild false, a villager with unknown
            // parents passes.
            return isChild && checkChildrenTarget || !isChild && !checkChildrenTarget;
        }

        public override void Copy(EventSlotConnection conditionToCopy)
        {
            base.Copy(conditionToCopy);
            // Precondition: the argument must be a ChildEventSlotConnection, otherwise child is
            // null and the next line throws.
            var child = conditionToCopy as ChildEventSlotConnection;
            this.isChild = child.isChild;
        }

        public override bool CouldBeTargeted(Villager.Villager potentialTargetedVillager)
        {
            // With isChild false any target qualifies; otherwise the target needs a non-null,
            // non-empty Children list.
            return !isChild || (potentialTargetedVillager.Legacy.Relative.Children != null && potentialTargetedVillager.Legacy.Relative.Children.Count > 0);
        }
        
        public override bool CouldBeTargeting(Villager.Villager potentialTargetingVillager)
        {
            // A villager whose parents are unknown can never satisfy a required child link, so it
            // is excluded early.
            return !isChild || potentialTargetingVillager.Legacy.Relative.ParentsKnown;
        }

        public override EventSlotConnection CreateInstance()
        {
            return new ChildEventSlotConnection();
        }
    }
}
