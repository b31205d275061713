/*
 * Contract for objects whose availability to the player can be read, changed through one method,
 * and watched through an event that carries a bool.
 */
using System;

namespace Kingdom.Application.Generic
{
    public interface IAccessibleToPlayer
    {
        #region Fields & Properties

        public bool IsAccessibleToPlayer { get; }
        public event Action<bool> OnIsAccessibleToPlayerChanged;

        #endregion
        #region Methods

        public void ChangeIsAccessibleToPlayer(bool newAccessible);

        #endregion
    }
}
