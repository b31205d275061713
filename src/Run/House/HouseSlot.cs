/*
 * A slot in a house's owner, partner or child row, bound to its house at construction. Unlock
 * attempts are logged with the slot's index among the house's child slots, and a successful unlock
 * refreshes the house popup background when it is open. Loading restores only the lock state;
 * occupants come back through the house's ChangeFamily.
 */
using System;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

namespace Kingdom.Run.House
{
    [Serializable]
    public class HouseSlot : UnlockableVillagerSlot, ILiveableSlot, ICanHoldVillager, IUnlockable
    {
        public ILiveable Liveable { get; protected set; }
        public House House => Liveable as House;

        public HouseSlot(House house)
        {
            Liveable = house;
        }

        public override bool TryUnlock(bool forceUnlock = false)
        {
            // For owner and partner slots the child-slot index in this log is -1, since they are
            // not in ChildSlots.
            TownManager.Instance.Road.Log($"Try unlocking the slot {Array.IndexOf(House.ChildSlots, (ILiveableSlot)this)} of the house {TownManager.Instance.Road.Houses.IndexOf(House)}.", TPLib.Log.CLogLevel.Log);

            var hasUnlockSuccessfully = base.TryUnlock(forceUnlock);

            if (!hasUnlockSuccessfully)
            {
                TownManager.Instance.Road.Log($"Failed to unlock the slot {Array.IndexOf(House.ChildSlots, (ILiveableSlot)this)} of the house {TownManager.Instance.Road.Houses.IndexOf(House)}.", TPLib.Log.CLogLevel.Log);
            }

            return hasUnlockSuccessfully;
        }

        public override void Unlock()
        {
            base.Unlock();

            TownManager.Instance.Road.Log($"Unlock the slot {Array.IndexOf(House.ChildSlots, (ILiveableSlot)this)} of the house {TownManager.Instance.Road.Houses.IndexOf(House)}.", TPLib.Log.CLogLevel.Log);

            // Unlock reads UILinker.Instance without a null check, so UILinker must exist when a
            // slot unlocks.
            if (UILinker.Instance.HousePopup.IsOpened)
            {
                UILinker.Instance.HousePopup.RefreshBackground();
            }
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            var data = serializedData as UnlockableSlotSerialized;

            // The villager is not restored here; House.Deserialize refills slots through
            // ChangeFamily.
            IsLocked = data.IsLocked;
        }
    }
}
