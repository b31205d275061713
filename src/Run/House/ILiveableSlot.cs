/*
 * Unlockable slot that holds a villager, links back to its liveable and raises an event when it
 * changes.
 */
using System;
using Kingdom.Application.Generic;
using Kingdom.Run.Villager;

namespace Kingdom.Run.House
{
    public interface ILiveableSlot : ICanHoldVillager, IUnlockable
    {
        event Action OnSlotChanged;

        ILiveable Liveable { get; }
    }
}
