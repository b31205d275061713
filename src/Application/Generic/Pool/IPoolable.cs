/*
 * Contract for pooled UI objects: each holds its owning Pool, exposes its MonoBehaviour and
 * whether it is displayed, and can be removed.
 */
using Framework.UI;
using UnityEngine;

namespace Kingdom.Application.Generic.Pool
{
    public interface IPoolable
    {
        #region Fields & Properties

        public Pool Pool { get; set; }
        public MonoBehaviour MonoBehaviour { get; }
        public bool Displayed { get; }

        #endregion
        #region Methods

        public void RemovePoolable();

        #endregion
    }
}
