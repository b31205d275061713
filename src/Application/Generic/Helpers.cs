/*
 * Brings a pooled list up to a requested count. Existing items are reused by index, new ones are
 * created only past the end, and extra items are handed back as unused but never removed, so the
 * list only grows. One variant instantiates Unity components under a parent and toggles their
 * active state. The other creates instances through IInstanceCreator and leaves surplus handling
 * to a callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Application.Generic
{
    public static class Helpers
    {
        #region Methods
        /// <summary>
        /// A reused item gets createPrefabAction, then activation, then postCreationAction. A new
        /// item gets createPrefabAction, then onInstantiate, but not postCreationAction, and it
        /// keeps the prefab's active state. Example: 5 items with count 3 reuses items 0 to 2 and
        /// deactivates 3 and 4. A count of zero or less deactivates them all.
        /// </summary>
        public static void RefreshPooledInstantiation<T>(T prefab, Transform parent, int count, ref List<T> currentObjects, Action<int, T> createPrefabAction = null, Action<int, T> onInstantiate = null, Action<int, T> postCreationAction = null) where T : Component
        {
            int index;
            for (index = 0; index < count; index++)
            {
                if (currentObjects.Count > index)
                {
                    createPrefabAction?.Invoke(index, currentObjects[index]);
                    if (!currentObjects[index].gameObject.activeSelf)
                    {
                        currentObjects[index].gameObject.SetActive(true);
                    }

                    postCreationAction?.Invoke(index, currentObjects[index]);

                    continue;
                }

                T instantiatedObject = UnityEngine.Object.Instantiate(prefab, parent);
                // Items are added to the caller's list in place, so the ref is never reassigned.
                currentObjects.Add(instantiatedObject);

                createPrefabAction?.Invoke(index, instantiatedObject);
                onInstantiate?.Invoke(index, instantiatedObject);
            }

            // Disable unused objects
            while (index < currentObjects.Count)
            {
                currentObjects[index].gameObject.SetActive(false);
                ++index;
            }
        }

        /// <summary>
        /// usedObjectAction runs for reused and new items alike. Extra items stay in the list and
        /// only get notUsedObjectAction, which receives no index.
        /// </summary>
        public static void RefreshPooledCreation<T>(T initialClass, int count, ref List<T> currentObjects, Action<int,T> usedObjectAction = null, Action<T> notUsedObjectAction = null) where T : IInstanceCreator<T>
        {
            int index;
            for (index = 0; index < count; index++)
            {
                if (index < currentObjects.Count)
                {
                    usedObjectAction?.Invoke(index, currentObjects[index]);

                    continue;
                }

                T createdObject = initialClass.CreateInstance();
                currentObjects.Add(createdObject);

                usedObjectAction?.Invoke(index, createdObject);
            }

            while (index < currentObjects.Count)
            {
                notUsedObjectAction?.Invoke(currentObjects[index]);

                ++index;
            }
        }
        #endregion Methods
    }
}
