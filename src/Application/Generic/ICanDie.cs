/*
 * Contract for entities that can die or be exiled. It exposes an id, an age, status flags with
 * matching events, whether each outcome is allowed, and a Die method.
 */
using System;

namespace Kingdom.Application.Generic
{
    public interface ICanDie
    {
        #region Fields & Properties

        public bool IsDead { get;}
        public event Action OnDied;
        public bool IsExiled { get;}
        public event Action OnExiled;
        public string Id { get;}
        public int Age { get;}
        public bool CanDie { get; }
        public bool CanExile { get; }
        #endregion
        #region Methods

        public void Die();
        #endregion
    }
}
