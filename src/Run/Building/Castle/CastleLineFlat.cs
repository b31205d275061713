/*
 * Houses one family beside the castle in a single owner slot and a row of child slots, some of
 * which may be locked. The serialized exConsortSlot and childSlots act as templates: Copy can load
 * them from another flat, and Init turns them into the live OwnerSlot and ChildSlots, so Init must
 * run before anything reads those. ChangeFamily moves the old family out and the new one in, puts
 * the couple's owner and the children into the slots, and then raises OnFamilyChanged and
 * OnThisLiveableChanged. Init also registers a UI refresh, which is dropped when the scene
 * restarts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdom.Application.Generic;
using Kingdom.Run.Building.BuildingWorld;
using Kingdom.Run.Family;
using Kingdom.Run.House;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Class;
using Kingdom.Run.Villager.Trait;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Building.Castle
{
    [Serializable]
    public class CastleLineFlat : ILiveable
    {
        #region Events and Delegates

        public event Action<Family.Family> OnFamilyChanged = (a) => { };

        public event Action OnLiveableSizeChanged = () => { };

        public event Action OnThisLiveableChanged = () => { };

        #endregion


        #region Fields
        [SerializeField] private CastleExConsortSlot exConsortSlot;
        [SerializeField] private CastleLineChildSlot[] childSlots;

        #endregion


        #region ILiveable

        public ILiveableSlot[] ChildSlots { get; private set; }

        public Family.Family Family { get; private set; }

        public bool IsEmpty => Family == null;

        public ILiveableSlot OwnerSlot { get; private set; }

        public ILiveableSlot PartnerSlot => null;

        public int Priority => -100;

        /// <summary>
        /// Counts the unlocked child slots and subtracts one. Four slots with three unlocked give
        /// 2, and no unlocked slots give -1.
        /// </summary>
        public int Size => Array.FindAll(ChildSlots, (slot) => !(slot as HouseSlot).IsLocked).Length - 1;

        #endregion


        #region Methods

        /// <summary>
        /// A place is either an unlocked empty slot or a locked slot that CanUnlock allows. Each
        /// place removes one villager from the front of orphans, so orphans ends up holding the
        /// children beyond capacity. Three children and two places give potentialOrphanAmount 1,
        /// orphans holding the third child, and false.
        /// </summary>
        public virtual bool CanHostChildren(List<Villager.Villager> children,
                                            out int potentialOrphanAmount,
                                            out List<Villager.Villager> orphans)
        {
            List<ILiveableSlot> availableChildSlots = new List<ILiveableSlot>();

            orphans = new List<Villager.Villager>();
            orphans.AddRange(children);

            // The loop bound is the serialized template array, and Init gives ChildSlots the same
            // length.
            for (int i = 0; i < childSlots.Length; i++)
            {
                if (!ChildSlots[i].IsLocked &&
                    ChildSlots[i].Villager == null)
                {
                    availableChildSlots.Add(ChildSlots[i]);

                    if (orphans.Count > 0)
                        orphans.RemoveAt(0);
                }
                else if (ChildSlots[i].IsLocked &&
                         ChildSlots[i].CanUnlock())
                {
                    availableChildSlots.Add(ChildSlots[i]);
                    if (orphans.Count > 0)
                        orphans.RemoveAt(0);
                }
            }

            potentialOrphanAmount = Mathf.Max(children.Count - availableChildSlots.Count, 0);

            return availableChildSlots.Count >= children.Count;
        }

        /// <summary>
        /// Only an adult villager qualifies, and even then only if the family check passes.
        /// </summary>
        public bool CanMoveIn(Villager.Villager villager)
        {
            return villager != null &&
                   villager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult &&
                   CanMoveIn(villager.Family);
        }

        /// <summary>
        /// Refuses a null family, the family already living here, a family whose current liveable
        /// will not release it, a family with more children than unlocked child slots, and any
        /// couple that has a partner. Only a lone owner with children fits.
        /// </summary>
        public bool CanMoveIn(Family.Family family)
        {
            if (family == null)
                return false;

            if (family == Family)
                return false;

            if (family.Liveable != null && !family.Liveable.CanMoveOut())
                return false;

            if (family.Children.Count > Array.FindAll(ChildSlots, (slot) => !slot.IsLocked).Length)
                return false;

            if (family.MarriedCouple.Partner != null)
                return false;


            return true;
        }

        /// <summary>
        /// Nothing ties a family to this flat, so it never blocks a move out.
        /// </summary>
        public bool CanMoveOut()
        {
            return true;
        }

        public void ChangeFamily(Family.Family newFamily)
        {
            #region IGNORE_IF_SAME
            if (newFamily == Family)
                return;
            #endregion

            // The old family is told it has no liveable before the new family arrives.
            if (!IsEmpty)
            {
                TownManager.Instance.BuildingOwner.Log($"The family {Family.Id} is moving out the castle line flat.", CLogLevel.Recap);
                Family.ChangeLiveable(null);
            }

            if (newFamily != null)
            {
                // The incoming family's previous home is emptied first, so it releases the family
                // before this flat takes it.
                newFamily.Liveable?.ChangeFamily(null);

                TownManager.Instance.BuildingOwner.Log($"The family {newFamily.Id} is moving in the castle line flat.", CLogLevel.Recap);
                newFamily.ChangeLiveable(this);
            }

            // The slots are filled only after both families have been rehoused. A null new family
            // clears the owner slot and every unlocked child slot.
            OwnerSlot.ChangeVillager(newFamily != null ? newFamily.MarriedCouple.Owner : null);
            MoveChildren(newFamily != null ? newFamily.Children : null);

            // Family is assigned only after the slots change, and both events fire once it holds
            // the new family.
            Family = newFamily;

            OnFamilyChanged(Family);
            OnThisLiveableChanged();
        }

        /// <summary>
        /// Assigns the other flat's template references, so the two flats share the same template
        /// objects. Init later builds live slots from them.
        /// </summary>
        public void Copy(CastleLineFlat refCastleLineFlat)
        {
            exConsortSlot = refCastleLineFlat.exConsortSlot;
            childSlots = refCastleLineFlat.childSlots;
        }

        public void Init()
        {
            // Init child slots
            {
                // Each Init rebuilds the live slots, one per template and each bound to this flat.
                ChildSlots = new CastleLineChildSlot[childSlots.Length];
                for (int i = 0; i < ChildSlots.Length; i++)
                {
                    CastleLineChildSlot childSlot = new CastleLineChildSlot(this);

                    childSlot = new CastleLineChildSlot(this);
                    childSlot.Copy(childSlots[i]);
                    childSlot.Init();

                    // Size depends on lock states, so any lock change on a child slot is forwarded
                    // as OnLiveableSizeChanged.
                    childSlot.OnLockedChanged += OnLiveableChildSlotUnlocked;

                    ChildSlots[i] = childSlot;
                }
            }

            // Init owner slot
            {
                // The ex-consort slot becomes OwnerSlot, and ChangeFamily puts the couple's owner
                // in it.
                CastleExConsortSlot ownerSlot = new CastleExConsortSlot(this);
                ownerSlot.Copy(exConsortSlot);
                ownerSlot.Init();

                OwnerSlot = ownerSlot;
            }

            // UI
            {
                UILinker.Instance?.VillagerFilterBar.AddRefreshToLiveable(this);
            }

            // CheckOnRestart undoes this subscription and unsubscribes itself.
            SceneLoader.Instance.OnRestart += CheckOnRestart;
        }

        public ILiveableSlot[] GetEmptyChildSlots()
        {
            return Array.FindAll(ChildSlots, (slot) => !slot.IsLocked && slot.Villager == null);
        }

        /// <summary>
        /// Returns 0 until Init has set OwnerSlot. Three empty slots with an expecting owner give
        /// 2.
        /// </summary>
        public int GetEmptyChildSlotCount()
        {
            if (GetEmptyChildSlots() != null &&
                OwnerSlot != null)
            {
                // Reserves one slot while the owner is expecting; nothing is reserved if the owner
                // slot is empty.
                return GetEmptyChildSlots().Length - (OwnerSlot.Villager != null && OwnerSlot.Villager.TraitsOwner.IsExpectingABaby() ? 1 : 0);
            }

            return 0;
        }

        public void OnLiveableChildSlotUnlocked()
        {
            OnLiveableSizeChanged();
        }

        public void GoToLiveable(bool openLinkedPopup, bool teleport)
        {
            if (!SceneLoader.Instance.IsTownViewActive())
                SceneLoader.Instance.LoadTownView();

            // Finds the world object whose building id matches the one the town world stores for
            // the castle line flat. The camera moves only if that object is found.
            BuildingWorld.BuildingWorld castleBuildingWorld = Array.Find(TownView.Instance.TownWorld.BuildingsWorld, (aBuildingWorld) => aBuildingWorld.RefBuilding.Id == TownView.Instance.TownWorld.CastleLineFlatBuildingWorld.RefBuilding.Id);

            if (castleBuildingWorld != null)
                TownView.Instance.TownCamera.GoToPosition(castleBuildingWorld.BuildingPosition, teleport);

            if (openLinkedPopup)
            {
                UILinker.Instance.CastlePopup.Refresh();
                UILinker.Instance.CastlePopup.Open();
            }
        }

        private void CheckOnRestart()
        {
            SceneLoader.Instance.OnRestart -= CheckOnRestart;

            RemoveRefresh();
        }

        /// <summary>
        /// Hands the children out in order to unlocked slots only, skipping locked ones. Slots
        /// beyond the end of the list are cleared, and all unlocked slots are cleared when childs
        /// is null. With slots [unlocked, locked, unlocked] and one child, the child goes into the
        /// first slot and the third is cleared. Children beyond the unlocked count get no slot.
        /// </summary>
        private void MoveChildren(List<Villager.Villager> childs)
        {
            int childIndex = 0;

            for (int i = 0; i < ChildSlots.Length; i++)
            {
                if (ChildSlots[i].IsLocked)
                    continue;

                ChildSlots[i].ChangeVillager(childs != null && childIndex < childs.Count ? childs[childIndex] : null);

                childIndex++;
            }
        }

        private void RemoveRefresh()
        {
            // The UI may already be gone on restart, so the refresh is removed only if UILinker
            // exists.
            if (UILinker.Exist())
            {
                UILinker.Instance.VillagerFilterBar.RemoveRefreshFromLiveable(this);
            }
        }

        #endregion
    }
}
