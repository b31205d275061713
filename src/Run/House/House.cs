/*
 * A house asset holds one family in an owner slot, a partner slot and a row of child slots, and
 * keeps those slots in step with the family living there. Init must run before use: it builds
 * per-house HouseSlot instances from the serialized template slots, and until then the public slot
 * properties are null. ChangeFamily moves families in and out: it unlinks the old family, empties
 * the new family's previous home, refills the slots and raises the change events, one of which
 * HouseLot relays. Serialize and Deserialize keep child and owner slot state and rebuild occupancy
 * through ChangeFamily.
 */
using System;
using System.Collections.Generic;
using Framework.Save;
using FMODUnity;
using Kingdom.Application.Generic;
using Kingdom.Run.Road;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.House
{
    [CreateAssetMenu(fileName = "House 01", menuName = "Kingdom/House", order = 0)]
    public class House : SerializedScriptableObject, ILiveable, ISerializable
    {
        /// <summary>
        /// Save record: child slot states by index plus the owner slot state, whose villager id
        /// selects the family to move back in.
        /// </summary>
        public class HouseSerialized : ISerializedData
        {
            public UnlockableVillagerSlot.UnlockableSlotSerialized[] ChildSlots { get; set; }
            public UnlockableVillagerSlot.UnlockableSlotSerialized Owner { get; set; }
        }

        /// <summary>
        /// Raised last in ChangeFamily; HouseLot subscribes to it in TryAddHouse to relay changes
        /// of any house in the lot.
        /// </summary>
        public event Action OnThisLiveableChanged = () => { };
        /// <summary>
        /// Static events fire for every house, so listeners receive changes from all houses.
        /// </summary>
        public static event Action<House> OnDetailedHouseChanged = (House houseSelected) => { };
        public static event Action OnHouseChanged = () => { };
        public event Action<Family.Family> OnFamilyChanged = (Family.Family family) => { };
        public event Action OnLiveableSizeChanged = () => { };

        /// <summary>
        /// Serialized template slots; Init copies them into fresh HouseSlot instances exposed by
        /// the ILiveableSlot properties below.
        /// </summary>
        [SerializeField] private HouseSlot ownerSlot;
        public ILiveableSlot OwnerSlot { get; private set; }

        [SerializeField] private HouseSlot partnerSlot;
        public ILiveableSlot PartnerSlot { get; private set; }

        [SerializeField] private HouseSlot[] childSlots;
        public ILiveableSlot[] ChildSlots { get; private set; }

        public Family.Family Family { get; protected set; }
        public bool IsEmpty => Family == null;

        public int Priority => 0;
        /// <summary>
        /// Counts unlocked child slots and subtracts one, so three unlocked slots give a Size of 2.
        /// </summary>
        public int Size => Array.FindAll(ChildSlots, slot => !((HouseSlot)slot).IsLocked).Length - 1;

        public HouseLot HouseLot { get; set; }

        #region Static
        public static string GetHouseOwnerName(ILiveable liveable)
        {
            // Falls back to the no-owner title when there is no liveable or its owner slot is
            // empty.
            return liveable == null || liveable.OwnerSlot.Villager == null ? Localizer.Get("House_NoOwnerTitle") : Localizer.Format("House_OwnerTitle", liveable.OwnerSlot.Villager.Identity.LastName);
        }

        /// <summary>
        /// Picks one of three tooltips: a lot with nothing built, an empty house, or an occupied
        /// one.
        /// </summary>
        public static string GetHouseDescription(ILiveable liveable)
        {
            ///Not-Liveable
            if (liveable == null)
            {
                return Localizer.Get("RoadHUD_HouseLot_Tooltip_Computation_ToBuild");
            }

            ///Empty
            if (liveable.Family == null)
            {
                // Size + 1 turns Size back into the unlocked child slot count, e.g. Size 2 shows
                // 3.
                return Localizer.Format("RoadHUD_HouseLot_Tooltip_Computation_Empty", liveable.Size + 1);
            }

            ///Not Empty
            return Localizer.Format(
                "RoadHUD_HouseLot_Tooltip_Computation_Full",
                GetHouseOwnerName(liveable),
                liveable.Family.Children.Count,
                liveable.ChildSlots.Length);
        }
        #endregion

        /// <summary>
        /// A slot can host a child if it is unlocked and empty, or locked but able to unlock;
        /// occupied unlocked slots are skipped. Example: 3 children and slots [occupied, empty,
        /// locked-unlockable] give 2 hostable slots, leave children[2] as the only orphan, set
        /// potentialOrphanAmount to 1 and return false.
        /// </summary>
        public virtual bool CanHostChildren(List<Villager.Villager> children, out int potentialOrphanAmount, out List<Villager.Villager> orphans)
        {
            var hostableSlots = new List<ILiveableSlot>();
            orphans = new List<Villager.Villager>();
            orphans.AddRange(children);

            for (var i = 0; i < childSlots.Length; i++)
            {
                if (ChildSlots[i].IsLocked || ChildSlots[i].Villager != null)
                {
                    // A locked slot still counts when CanUnlock is true, so a positive answer may
                    // depend on unlocking slots later.
                    if (ChildSlots[i].IsLocked && ChildSlots[i].CanUnlock())
                    {
                        hostableSlots.Add(ChildSlots[i]);
                        if (orphans.Count > 0)
                        {
                            // Removing from the front means the orphans are the last children in
                            // list order.
                            orphans.RemoveAt(0);
                        }
                    }

                    continue;
                }

                hostableSlots.Add(ChildSlots[i]);
                if (orphans.Count > 0)
                {
                    orphans.RemoveAt(0);
                }
            }

            // Clamped at zero when there are more hostable slots than children.
            potentialOrphanAmount = Mathf.Max(children.Count - hostableSlots.Count, 0);

            return hostableSlots.Count >= children.Count;
        }

        public virtual bool CanMoveIn(Villager.Villager villager)
        {
            // Only adults can move in, and only by bringing their whole family.
            return villager != null
                && villager.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult
                && CanMoveIn(villager.Family);
        }

        public virtual bool CanMoveIn(Family.Family family)
        {
            if (family != null && family != Family)
            {
                // Unlocked child slots are counted whether occupied or not, since the current
                // family's children are replaced when the new family arrives.
                return (family.Liveable == null || family.Liveable.CanMoveOut())
                    && family.Children.Count <= Array.FindAll(ChildSlots, slot => !slot.IsLocked).Length;
            }

            return false;
        }

        public virtual bool CanMoveOut()
        {
            // The base house never blocks a family from leaving; subclasses may override.
            return true;
        }

        public virtual void ChangeFamily(Family.Family newFamily)
        {
            if (newFamily == Family)
            {
                // Reassigning the same family, including null to null, does nothing and raises no
                // events.
                return;
            }

            ///Family out
            if (!IsEmpty)
            {
                TownManager.Instance.Road.Log($"The family {Family.Id} is moving out the house {TownManager.Instance.Road.Houses.IndexOf(this)}.", TPLib.Log.CLogLevel.Log);
                // The outgoing family's link to this house is cleared before the newcomer is
                // attached.
                Family.ChangeLiveable(null);
            }

            if (newFamily != null)
            {
                // Empties the newcomer's previous home first, which clears that house's slots and
                // raises its own events.
                newFamily.Liveable?.ChangeFamily(null);

                /// Family in
                TownManager.Instance.Road.Log($"The family {newFamily.Id} is moving in the house {TownManager.Instance.Road.Houses.IndexOf(this)}.", TPLib.Log.CLogLevel.Log);
                newFamily.ChangeLiveable(this);
            }

            // Slots are refilled only after both families are relinked, and Family is assigned
            // after the slots, so every event below sees the final state.
            OwnerSlot.ChangeVillager(newFamily != null ? newFamily.MarriedCouple.Owner : null);
            PartnerSlot.ChangeVillager(newFamily != null ? newFamily.MarriedCouple.Partner : null);
            MoveChildren(newFamily != null ? newFamily.Children : null);
            Family = newFamily;

            OnFamilyChanged(Family);
            OnDetailedHouseChanged(this);
            OnHouseChanged();
            OnThisLiveableChanged();
        }

        /// <summary>
        /// Copies template references only; the arrays and slots stay shared with refHouse until
        /// Init builds per-house copies, so call this before Init.
        /// </summary>
        public virtual void Copy(House refHouse)
        {
            ownerSlot = refHouse.ownerSlot;
            partnerSlot = refHouse.partnerSlot;
            childSlots = refHouse.childSlots;
        }

        /// <summary>
        /// Builds child, owner and partner runtime slots, registers with the filter bar if UILinker
        /// exists, and subscribes a one-shot restart cleanup.
        /// </summary>
        public virtual void Init()
        {
            CopyAndInitChildSlots();
            CopyAndInitOwnerSlot();
            CopyAndInitPartnerSlot();

            UILinker.Instance?.VillagerFilterBar.AddRefreshToLiveable(this);
            SceneLoader.Instance.OnRestart += CheckOnRestart;
        }

        public virtual void OnLiveableChildSlotUnlocked()
        {
            OnLiveableSizeChanged();
        }

        #region Slots

        public ILiveableSlot[] GetEmptyChildSlots()
        {
            // Empty means unlocked and unoccupied; locked slots never count.
            return Array.FindAll(ChildSlots, slot => !slot.IsLocked && slot.Villager == null);
        }

        public int GetEmptyChildSlotCount()
        {
            // Reserves one slot for an expected baby: 2 empty slots with the owner expecting give
            // 1.
            return (GetEmptyChildSlots() != null && OwnerSlot != null)
                ? GetEmptyChildSlots().Length - (OwnerSlot.Villager != null && OwnerSlot.Villager.TraitsOwner.IsExpectingABaby() ? 1 : 0)
                : 0;
        }

        #endregion

        /// <summary>
        /// Outside the road view, the target house is stored on RoadWorld and the road view is
        /// loaded; inside it, the camera moves to the lot directly. The popup is opened either way
        /// when requested.
        /// </summary>
        public virtual void GoToLiveable(bool openLinkedPopup, bool teleport)
        {
            ///HouseWorldGroup
            var houseWorldGroup = RoadView.Instance.RoadWorld.Houses.Find(
                houseWorld => houseWorld.LinkedHouse != null && houseWorld.LinkedHouse == this);

            ///If are not in roadView
            if (!SceneLoader.Instance.IsRoadViewActive())
            {
                if (houseWorldGroup != null)
                {
                    RoadWorld.TargetedHouse = houseWorldGroup;
                }

                SceneLoader.Instance.LoadRoadView();
            }
            else
            {
                // This branch reads houseWorldGroup without a null check, so a matching world
                // group must exist here.
                RoadView.Instance.RoadCamera.GoToHouseLot(houseWorldGroup.HouseLotWorld, teleport);
            }

            ///Open popup
            if (openLinkedPopup)
            {
                UILinker.Instance.HousePopup.ChangeLiveable(this);
                UILinker.Instance.HousePopup.Refresh();
                UILinker.Instance.HousePopup.Open();
            }
        }

        public bool HasVillager(Villager.Villager villager)
        {
            if (OwnerSlot.Villager == villager || PartnerSlot.Villager == villager)
            {
                return true;
            }

            for (var i = 0; i < ChildSlots.Length; i++)
            {
                if (ChildSlots[i].Villager == villager)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns owner, partner, then children in slot order, skipping empty slots.
        /// </summary>
        public List<Villager.Villager> GetVillagers()
        {
            var villagers = new List<Villager.Villager>();

            if (OwnerSlot.Villager != null)
            {
                villagers.Add(OwnerSlot.Villager);
            }

            if (PartnerSlot.Villager != null)
            {
                villagers.Add(PartnerSlot.Villager);
            }

            for (var i = 0; i < ChildSlots.Length; i++)
            {
                if (ChildSlots[i].Villager != null)
                {
                    villagers.Add(ChildSlots[i].Villager);
                }
            }

            return villagers;
        }

        #region Private & Protected

        protected void CopyAndInitChildSlots()
        {
            // One new runtime slot per template, each subscribed so lock changes raise
            // OnLiveableSizeChanged.
            ChildSlots = new HouseSlot[childSlots.Length];

            for (var i = 0; i < ChildSlots.Length; i++)
            {
                var newSlot = new HouseSlot(this);
                newSlot = new HouseSlot(this);
                newSlot.Copy(childSlots[i]);
                newSlot.Init();

                newSlot.OnLockedChanged += OnLiveableChildSlotUnlocked;

                ChildSlots[i] = newSlot;
            }
        }

        protected void CopyAndInitOwnerSlot()
        {
            var newSlot = new HouseSlot(this);
            newSlot.Copy(ownerSlot);
            newSlot.Init();
            OwnerSlot = newSlot;
        }

        protected void CopyAndInitPartnerSlot()
        {
            var newSlot = new HouseSlot(this);
            newSlot.Copy(partnerSlot);
            newSlot.Init();
            PartnerSlot = newSlot;
        }

        private void CheckOnRestart()
        {
            // Unsubscribes itself first, so the cleanup runs once per Init.
            SceneLoader.Instance.OnRestart -= CheckOnRestart;
            RemoveRefresh();
        }

        /// <summary>
        /// Fills unlocked slots in order with children by index, skipping locked slots and clearing
        /// leftovers. Example: slots [unlocked, locked, unlocked] with one child give slot 0 the
        /// child and slot 2 null; children beyond the unlocked count are not placed.
        /// </summary>
        private void MoveChildren(List<Villager.Villager> children)
        {
            var currentId = 0;

            for (var i = 0; i < ChildSlots.Length; i++)
            {
                if (!ChildSlots[i].IsLocked)
                {
                    ChildSlots[i].ChangeVillager(children != null && currentId < children.Count ? children[currentId] : null);
                    currentId++;
                }
            }
        }

        private void RemoveRefresh()
        {
            // UILinker may no longer exist during a restart, so its presence is checked first.
            if (UILinker.Exist())
            {
                UILinker.Instance.VillagerFilterBar.RemoveRefreshFromLiveable(this);
            }
        }
        #endregion

        #region Dev Console

        /// <summary>
        /// Dev console command; without an argument it targets the house shown in the house popup.
        /// </summary>
        [DevConsoleCommand("HouseUnlockChildSlot")]
        public static void DBG_HouseUnlockChildSlot(bool forceUnlock = false, ILiveable targetLiveable = null)
        {
            ///Define target liveable to the last house selected
            if (targetLiveable == null)
            {
                targetLiveable = UILinker.Instance.HousePopup.Liveable;
            }

            ///Check if targeted house isn't null
            if (targetLiveable == null)
            {
                DebugManager.Instance.LogDevConsoleError($"No target house --> You have to open a house in the associated popup to have a target house.");
                return;
            }

            var hasUnlock = false;

            ///Try Unlock the first locked child slot
            for (var i = 0; i < targetLiveable.ChildSlots.Length; i++)
            {
                if (targetLiveable.ChildSlots[i].IsLocked)
                {
                    // Only the first locked slot is tried; later locked slots are left as they are
                    // whatever the result.
                    hasUnlock = ((IUnlockable)targetLiveable.ChildSlots[i]).TryUnlock(forceUnlock);
                    break;
                }
            }

            if (!hasUnlock)
            {
                DebugManager.Instance.LogDevConsole($"All the child slots of the target house are unlocked.");
                return;
            }

            DebugManager.Instance.LogDevConsole($"Unlocked successfully the child slot of the target house.");
        }
        #endregion

        #region Save

        /// <summary>
        /// Child slots are restored by index, so the saved array must have at least as many entries
        /// as ChildSlots. The partner slot is not saved; it is refilled through ChangeFamily from
        /// the owner's family.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            var data = serializedData as HouseSerialized;
            (OwnerSlot as HouseSlot).Deserialize(data.Owner);

            for (var i = 0; i < ChildSlots.Length; i++)
            {
                (ChildSlots[i] as HouseSlot).Deserialize(data.ChildSlots[i]);
            }

            //Changes family
            if (data.Owner.VillagerId != null)
            {
                // Looks up the saved owner among living villagers and moves that villager's whole
                // family in.
                ChangeFamily(TownManager.Instance.VillagerOwner.LivingVillagers.Find(villager =>villager.Id == data.Owner.VillagerId).Family);
            }
        }

        public ISerializedData Serialize()
        {
            // Saves each child slot by index plus the owner slot; partner and children occupants
            // are rebuilt from the owner's family on load.
            var childSlot = new UnlockableVillagerSlot.UnlockableSlotSerialized[ChildSlots.Length];
            for (var i = 0; i < ChildSlots.Length; i++)
            {
                var hSlot = ChildSlots[i] as HouseSlot;
                childSlot[i] = hSlot.Serialize() as UnlockableVillagerSlot.UnlockableSlotSerialized;
            }
            var ownerSlot = OwnerSlot as HouseSlot;

            return new HouseSerialized
            {
                ChildSlots = childSlot,
                Owner = ownerSlot.Serialize() as UnlockableVillagerSlot.UnlockableSlotSerialized
            };
        }
        #endregion

    }
}
