/*
 * Contract for items locked behind resource costs. Callers can check CanUnlock, try an unlock with
 * an optional force flag, lock or unlock directly, and listen for payment and lock changes.
 */
using Kingdom.Run.Resource;
using System;

namespace Kingdom.Application.Generic
{
    public interface IUnlockable
    {
        #region Fields & Properties

        bool IsLocked { get; }

        ResourceCosts UnlockCosts { get; }

        event Action OnPayed;
        event Action OnLockedChanged;

        #endregion
        #region Methods

        bool CanUnlock();

        void Lock();

        bool TryUnlock(bool forceUnlock = false);

        void Unlock();

        #endregion
    }
}
