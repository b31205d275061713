// Stand-in for the Unity engine's cloning (Object.Instantiate): copies a GameObject hierarchy and the serialized fields of its components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class GameObjectCloner
    {
        /// <summary>Builds the copy of a hierarchy with no messages sent; map receives original -> copy.</summary>
        public static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject root = CloneTree(source, map);
            var copier = new SerializedFieldCopier(map);
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                if (pair.Key is Component && !(pair.Key is Transform))
                    copier.CopyInto(pair.Key, pair.Value);
            return root;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false);
            go.SetActiveSelfRaw(source.activeSelf);
            go.tag = source.tag;
            map[source] = go;

            Transform sourceTransform = source.transform;
            var t = (Transform)Activator.CreateInstance(sourceTransform.GetType(), true);
            go.transformComponent = t;
            go.AddClonedComponent(t);
            t.localPosition = sourceTransform.localPosition;
            t.localRotation = sourceTransform.localRotation;
            t.localScale = sourceTransform.localScale;
            if (sourceTransform is RectTransform sourceRect && t is RectTransform rect)
                rect.CopyLayoutFrom(sourceRect);
            map[sourceTransform] = t;

            foreach (Component component in source.ComponentList)
            {
                if (component is Transform || component.isDestroyed) continue;
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                go.AddClonedComponent(copy);
                if (component is Behaviour b)
                    ((Behaviour)copy).enabledSelfRaw = b.enabled;
                map[component] = copy;
            }

            foreach (Transform child in sourceTransform.ChildList)
            {
                if (child.isDestroyed) continue;
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParentWithoutMessages(t, false);
            }
            return go;
        }

        /// <summary>Sends Awake/OnEnable through a new hierarchy if it is active.</summary>
        public static void Wake(GameObject root)
        {
            if (root.activeInHierarchy)
                root.PropagateActivation(true);
        }
    }

    /// <summary>Copies the fields Unity serializes (public or [SerializeField]/[SerializeReference]), deep for lists and serializable classes; references to cloned objects point at the clones.</summary>
    internal sealed class SerializedFieldCopier
    {
        private readonly Dictionary<Object, Object> map;
        private readonly Dictionary<object, object> copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        private static readonly object Skip = new object();

        public SerializedFieldCopier(Dictionary<Object, Object> map)
        {
            this.map = map;
        }

        public static void CopyFields(object source, object target, Dictionary<Object, Object> map) =>
            new SerializedFieldCopier(map).CopyInto(source, target);

        public void CopyInto(object source, object target)
        {
            (source as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object) && !IsSystemType(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(field)) continue;
                    object value = CopyValue(field.GetValue(source));
                    if (value != Skip)
                        field.SetValue(target, value);
                }
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        internal static bool IsSystemType(Type type) => type.Namespace != null && (type.Namespace == "System" || type.Namespace.StartsWith("System."));

        internal static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsNotSerialized) return false;
            if (field.IsPublic) return true;
            foreach (object attribute in field.GetCustomAttributes(false))
            {
                string name = attribute.GetType().Name;
                if (attribute is SerializeField || attribute is SerializeReference || name == "OdinSerializeAttribute")
                    return true;
            }
            return false;
        }

        private object CopyValue(object value)
        {
            if (value == null) return null;
            Type type = value.GetType();
            if (value is Object unityObject)
                return map != null && map.TryGetValue(unityObject, out Object clone) ? clone : unityObject;
            if (value is Delegate) return Skip;
            if (type.IsValueType || value is string || value is Type) return value;
            // Unity's serializer writes a plain [Serializable] object inline at each field holding
            // it, so two fields sharing one instance get separate copies in a Unity clone; here
            // copies keeps one copy per original, so sharing, and cycles, carry over into the
            // clone.
            if (copies.TryGetValue(value, out object done)) return done;
            bool hasDefaultConstructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            if (value is ISerializationCallbackReceiver && type.IsSerializable && !IsSystemType(type))
                return CopyObject(value, type, hasDefaultConstructor);
            switch (value)
            {
                case Array array:
                {
                    Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                    copies[value] = copy;
                    for (int i = 0; i < array.Length; i++)
                    {
                        object element = CopyValue(array.GetValue(i));
                        copy.SetValue(element == Skip ? null : element, i);
                    }
                    return copy;
                }
                case IList list when hasDefaultConstructor:
                {
                    var copy = (IList)Activator.CreateInstance(type, true);
                    copies[value] = copy;
                    foreach (object element in list)
                    {
                        object e = CopyValue(element);
                        copy.Add(e == Skip ? null : e);
                    }
                    return copy;
                }
                // Unity does not serialize dictionaries, so in Unity an instantiated copy keeps
                // what its constructor and field initializers give; here the dictionary is rebuilt
                // with each key and value copied.
                case IDictionary dictionary when hasDefaultConstructor:
                {
                    var copy = (IDictionary)Activator.CreateInstance(type, true);
                    copies[value] = copy;
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        object v = CopyValue(entry.Value);
                        copy[CopyValue(entry.Key)] = v == Skip ? null : v;
                    }
                    return copy;
                }
            }
            // Values Unity does not serialize, such as a HashSet or a class without
            // [Serializable], are handed over here as the same instance, so clone and original
            // share it; in Unity the clone's field keeps its initializer's value.
            if (!type.IsSerializable || value is IEnumerable || IsSystemType(type))
                return value;
            return CopyObject(value, type, hasDefaultConstructor);
        }

        /// <summary>A copy of a plain [Serializable] object: its serialized fields, with the serialization callbacks.</summary>
        private object CopyObject(object value, Type type, bool hasDefaultConstructor)
        {
            object instance = hasDefaultConstructor ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            copies[value] = instance;
            CopyInto(value, instance);
            return instance;
        }
    }
}
