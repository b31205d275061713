/*
 * A staging house used while two families merge. It accepts every move in or out and mirrors the
 * real home of its family. ChangeFamily copies the lock state of the family's real child slots and
 * seats the family's own children. ChangeFamilyToMerge then fills the remaining free slots with
 * the other family's children in ascending age order and keeps the rest in Orphans, and unlocking
 * a slot pulls in the next orphan. MergeFamilies applies the result: children in free slots are
 * transferred, and each remaining orphan gets a new family of its own and a sad trait.
 */
using Kingdom.Run.Building;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Family;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.FilterBar.VillagerGroups;
using Kingdom.Run.Villager.Slot;
using Kingdom.Run.Villager.Trait;
using TPLib;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Numerics;

namespace Kingdom.Run.House.MovingIn
{
    [CreateAssetMenu(menuName = "Kingdom/Merger House", fileName = "Merger House 01", order = 0)]
    public class MergerHouse : House
    {
        public bool IsCastle { get; set; } = false;

        public override bool CanMoveIn(Villager.Villager villager)
        {
            return true;
        }

        public override bool CanMoveIn(Family.Family family)
        {
            return true;
        }

        public override bool CanMoveOut()
        {
            return true;
        }

        public static float MergedCoupleAffection { get; set; } = 0f;



        public List<Villager.Villager> Orphans = new List<Villager.Villager>();
        public Family.Family FamilyToMerge { get; set; }

        public override void ChangeFamily(Family.Family newFamily)
        {
            if (newFamily == Family) return;

            // Lock handlers are removed before the family changes and re-added below only when a
            // family is set, so each slot carries at most one handler.
            if (Family != null)
            {
                for (int i = 0; i < ChildSlots.Length; i++)
                {
                    ChildSlots[i].OnLockedChanged -= OnSlotLockChanged;
                }

            }

            Family = newFamily;

            OwnerSlot.ChangeVillager(Family != null ? Family.MarriedCouple.Owner : null);

            if (Family != null)
            {
                // Child slots are matched by index with the family's real house, and only
                // differing lock states are toggled.
                for (int i = 0; i < Family.Liveable.ChildSlots.Length; i++)
                {
                    if (Family.Liveable.ChildSlots[i].IsLocked != ChildSlots[i].IsLocked)
                    {
                        if (Family.Liveable.ChildSlots[i].IsLocked)
                            ChildSlots[i].Lock();
                        else
                            ChildSlots[i].Unlock();

                    }
                }
            }

            // Seating the family's own children also empties any slots that were filled for an
            // earlier merge.
            MoveChildren(Family != null ? Family.Children : null);


            if (Family != null)
            {
                for (int i = 0; i < ChildSlots.Length; i++)
                {
                    ChildSlots[i].OnLockedChanged += OnSlotLockChanged;
                }

            }
        }

        private void OnSlotLockChanged()
        {
            // A newly unlocked slot first takes the next orphan, and then the unlock is mirrored
            // onto the matching slot of the family's real house.
            TryAppendNewChildren();

            for (int i = 0; i < ChildSlots.Length; i++)
            {
                if (!ChildSlots[i].IsLocked && Family.Liveable.ChildSlots[i].IsLocked)
                {
                    Family.Liveable.ChildSlots[i].Unlock();
                }
            }
        }

        

        public void ChangeFamilyToMerge(Family.Family mergeableFamily)
        {
            if (FamilyToMerge == mergeableFamily) return;

            FamilyToMerge = mergeableFamily;

            // Orphans are rebuilt from scratch for each new candidate family.
            Orphans.Clear();

            // Reseating the family's own children empties the slots taken by the previous
            // candidate's children.
            MoveChildren(Family != null ? Family.Children : null);

            if (FamilyToMerge != null)
            {
                // Children are sorted by ascending Age. With two free slots and children aged 9, 3
                // and 6, the 3- and 6-year-olds are seated and the 9-year-old stays an orphan.
                Orphans.AddRange(FamilyToMerge.Children.OrderBy(villager => villager.Age));
            }

            TryAppendNewChildren();
        }

        public void MergeFamilies()
        {
            List<Villager.Villager> affectedVillagers = new List<Run.Villager.Villager>();
            // Affected villagers are collected before the merge changes any family.
            VillagerGroups.GetAffectedVillagers(ref affectedVillagers, Family, FamilyToMerge);

            // Children

            List<Villager.Villager> childrenToTransfer = new List<Villager.Villager>();

            for (int i = 0; i < ChildSlots.Length; i++)
            {
                // Only villagers in free slots who are not already this family's children count as
                // transfers.
                if (!ChildSlots[i].IsLocked && ChildSlots[i].Villager != null && !Family.Children.Contains(ChildSlots[i].Villager))
                {
                    childrenToTransfer.Add(ChildSlots[i].Villager);
                }

                // Any slot unlocked here is unlocked on the real house as well.
                if (!ChildSlots[i].IsLocked && Family.Liveable.ChildSlots[i].IsLocked)
                {
                    Family.Liveable.ChildSlots[i].Unlock();
                }
            }
            

            Family.MarriedCouple.MergeFamilies(this, childrenToTransfer.ToArray());

            // Each villager left in Orphans leaves its family and becomes the only member of a new
            // family. That family is checked for a home, and the villager receives the sad trait.
            for (int i = 0; i < Orphans.Count; i++)
            {
                Villager.Villager orphan = Orphans[i];

                orphan.Family.RemoveChild(orphan);
                orphan.Family = new Family.Family(orphan);
                orphan.Family.CheckHomeless();
                orphan.TraitsOwner.AddTraits(new[] { TPLib.TPSingleton<TownManager>.Instance.TraitItems.SadTrait }, false, false);
            }
            VillagerGroups.OnFamiliesSituationChanged?.Invoke(affectedVillagers);
        }

        public override void GoToLiveable(bool openLinkedPopup, bool teleport)
        {

        }

        public override void OnLiveableChildSlotUnlocked()
        {
            base.OnLiveableChildSlotUnlocked();
        }
     
        public override void Init()
        {
            CopyAndInitChildSlots();
            CopyAndInitOwnerSlot();
            CopyAndInitPartnerSlot();
        }

        /// <summary>
        /// Children fill unlocked slots in order and locked slots are skipped. With slots unlocked,
        /// locked, unlocked and children A, B, C, the result is A, locked, B, and C is not seated.
        /// Surplus unlocked slots are emptied.
        /// </summary>
        private void MoveChildren(List<Villager.Villager> children)
        {
            int j = 0;
            for (int i = 0; i < ChildSlots.Length; i++)
            {
                if (!ChildSlots[i].IsLocked)
                {
                    ChildSlots[i].ChangeVillager(children != null && j < children.Count ? children[j] : null);
                    j++;
                }
            }
        }

        private void TryAppendNewChildren()
        {
            int j = 0;
            for (int i = 0; i < ChildSlots.Length; i++)
            {
                // j never advances, but removing the seated orphan shifts the list, so each empty
                // unlocked slot takes whichever orphan is now first. Once Orphans is empty, the
                // slot is set to null.
                if (!ChildSlots[i].IsLocked && ChildSlots[i].Villager == null)
                {
                    ChildSlots[i].ChangeVillager(j < Orphans.Count ? Orphans[j] : null);

                    if (j < Orphans.Count)
                    {
                        Orphans.Remove(Orphans[j]);
                    }
                }
            }
        }
    }
}
