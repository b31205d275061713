/*
 * Base pool of IPoolable components: subclasses name the expected type. GetFreePoolable reuses the
 * first entry that is not displayed, or instantiates the prefab under this object while fewer than
 * poolLimit entries exist. Entries get a back reference through Pool, set on creation here and for
 * serialized entries in Start, so they can remove themselves from the list when destroyed.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Application.Generic.Pool
{
    public abstract class Pool : SerializedMonoBehaviour
    {
        // ------------------- Abstracts ------------------- //
        protected abstract Type PoolableType { get; }
        // ------------------------------------------------- //

        // ---------------------- Serializable ---------------------- //
        [SerializeField]
        private RectTransform poolRectTransform;
        [SerializeField]
        private IPoolable poolablePrefab;
        [SerializeField]
        private List<IPoolable> poolables = new ();
        [SerializeField, Range(1, 1000)]
        private int poolLimit = 100;
        // ---------------------------------------------------------- //

        public RectTransform PoolRectTransform => poolRectTransform;
        protected virtual string WrongPoolableTypeMessage => $"Should be a type of {PoolableType}";
        /// <summary>
        /// Compares the prefab's exact runtime type, so a subclass of PoolableType also counts as a
        /// mismatch.
        /// </summary>
        private bool ShowInfoBox => poolablePrefab != null && poolablePrefab.GetType() != PoolableType;

        public void RemovePoolable(IPoolable poolableToRemove)
        {
            if (poolables.Contains(poolableToRemove))
                poolables.Remove(poolableToRemove);
        }

        /// <summary>
        /// Returns a poolable that is not displayed, instantiating a new one while the limit is not reached.
        /// </summary>
        protected IPoolable GetFreePoolable()
        {
            // Example: with poolLimit 100 and 100 displayed entries, this finds none and the
            // method returns null.
            IPoolable freePoolable = poolables.Find(poolable => !poolable.Displayed);
            if (freePoolable == null && poolables.Count < poolLimit)
            {
                // The instantiated copy's MonoBehaviour is cast back to IPoolable and parented to
                // this pool.
                freePoolable = (IPoolable)Instantiate(poolablePrefab.MonoBehaviour, transform);
                freePoolable.Pool = this;
                poolables.Add(freePoolable);
            }

            return freePoolable;
        }

        protected virtual void Start()
        {
            // Serialized entries were not created by GetFreePoolable, so they get their pool
            // reference here.
            for (int i = 0; i < poolables.Count; i++)
                poolables[i].Pool = this;
        }
    }
}
