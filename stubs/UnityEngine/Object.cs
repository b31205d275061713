// Stand-in for the Unity engine (UnityEngine.Object): identity, fake-null after Destroy, Instantiate, Destroy, DontDestroyOnLoad, FindObjectsOfType.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId = 1;
        private int instanceId;
        private string objectName = string.Empty;
        internal bool isDestroyed;
        internal bool isDestroyPending;

        public Object()
        {
            instanceId = nextInstanceId++;
        }

        public virtual string name
        {
            get => objectName;
            set => objectName = value ?? string.Empty;
        }

        public int GetInstanceID() => instanceId;

        public override int GetHashCode() => instanceId;

        public override string ToString() => $"{name} ({GetType().FullName})";

        public override bool Equals(object other)
        {
            if (other is Object otherObject)
                return this == otherObject;
            // As in Unity, a destroyed object equals null.
            return other == null && isDestroyed;
        }

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.isDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        /// <summary>Copy of this object for Instantiate; components and game objects are cloned by their GameObject.</summary>
        internal virtual Object CloneObject()
        {
            Object clone = (Object)MemberwiseClone();
            clone.instanceId = nextInstanceId++;
            clone.isDestroyed = false;
            clone.isDestroyPending = false;
            return clone;
        }

        #region Instantiate
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)InstantiateInternal(original, parent);

        private static Object InstantiateInternal(Object original, Transform parent)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                Object clone = original.CloneObject();
                clone.name = original.name + "(Clone)";
                return clone;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject rootClone = GameObjectCloner.Clone(sourceObject, map);
            rootClone.name = sourceObject.name + "(Clone)";
            Transform t = rootClone.transform;
            // At the root the copy takes the original's world pose; under a parent its local one.
            if (parent == null)
            {
                Vector3 position = sourceObject.transform.position;
                Quaternion rotation = sourceObject.transform.rotation;
                t.SetParentWithoutMessages(parent, false);
                t.position = position;
                t.rotation = rotation;
            }
            else
                t.SetParentWithoutMessages(parent, false);
            GameObjectCloner.Wake(rootClone);
            return map[original];
        }
        #endregion Instantiate

        #region Destroy
        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj) || obj.isDestroyPending)
                return;
            if (t > 0f)
            {
                EngineLoop.ScheduleDestroy(obj, Time.time + t);
                return;
            }
            obj.isDestroyPending = true;
            EngineLoop.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj) => DestroyNow(obj);

        internal static void DestroyNow(Object obj)
        {
            if (IsNull(obj))
                return;
            switch (obj)
            {
                case GameObject go:
                    go.DestroyGameObject();
                    break;
                case Transform tr:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    obj.isDestroyPending = false;
                    break;
                case Component c:
                    c.gameObject.DestroyComponent(c);
                    break;
                case ScriptableObject so:
                    so.DestroyAsset();
                    break;
                default:
                    obj.isDestroyed = true;
                    break;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
                return;
            // A child object marks the top of its hierarchy as kept here, unlike Unity, which
            // applies DontDestroyOnLoad only to root objects or components on them and logs a
            // warning for a child.
            go.transform.root.gameObject.keptOnLoad = true;
        }
        #endregion Destroy

        #region Find
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        /// <summary>
        /// Only game objects and their components are searched, so a ScriptableObject made with
        /// CreateInstance is never found, unlike Unity, where FindObjectsOfType returns any loaded
        /// object of the type.
        /// </summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => FindAll(typeof(T), includeInactive).Cast<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type) => FindAll(type, false).ToArray();

        /// <summary>Live game objects and their components of that type (inactive ones if asked), in creation order.</summary>
        private static IEnumerable<Object> FindAll(Type type, bool includeInactive) =>
            GameObject.LiveObjects
                .Where(go => includeInactive || go.activeInHierarchy)
                .SelectMany(go => go.ComponentList.Where(c => !c.isDestroyed).Cast<Object>().Prepend(go))
                .Where(type.IsInstanceOfType);
        #endregion Find
    }
}
