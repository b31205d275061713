// Replacement for the studio's TPLib library (TPLib.TPSingleton<T>): a component base keeping one live instance per type.
using Sirenix.OdinInspector;
using UnityEngine;

namespace TPLib
{
    /// <summary>
    /// The component that wakes first becomes the instance of its type; a later one of the same type
    /// destroys its own GameObject. The instance is cleared when it is destroyed.
    /// </summary>
    public abstract class TPSingleton<T> : SerializedMonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        /// <summary>The live instance, or null if there is none (or it has been destroyed).</summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                    instance = null; // drops a destroyed instance whose OnDestroy was hidden by a subclass
                return instance;
            }
        }

        public static bool Exist() => Instance != null;

        protected virtual void Awake()
        {
            if (Instance != null && !ReferenceEquals(Instance, this))
            {
                Debug.LogWarning($"A second {typeof(T).Name} woke on {name} while one already exists: it is destroyed.", this);
                Destroy(gameObject);
                return;
            }
            instance = this as T;
        }

        protected virtual void OnDestroy()
        {
            if (ReferenceEquals(instance, this))
                instance = null;
        }
    }
}
