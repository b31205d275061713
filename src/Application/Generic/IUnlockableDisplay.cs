/*
 * Contract for displays that raise an event carrying a bool about unlock attempts.
 */
using System;

namespace Kingdom.Application.Generic
{
    public interface IUnlockableDisplay
    {
        #region Fields & Properties

        public event Action<bool> OnTryUnlockSucceed;

        #endregion
    }
}
