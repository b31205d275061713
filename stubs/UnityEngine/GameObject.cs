// Stand-in for the Unity engine (UnityEngine.GameObject): holds its components and Transform, drives activation messages and destruction.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>Every game object not yet destroyed, in creation order.</summary>
        internal static readonly List<GameObject> LiveObjects = new List<GameObject>();

        internal readonly List<Component> ComponentList = new List<Component>();
        private bool activeSelfState = true;
        internal bool keptOnLoad;
        internal int sceneHandle;
        internal Transform transformComponent;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type type in components)
                AddComponent(type);
        }

        /// <summary>Bare object for the cloner: a Transform, no messages.</summary>
        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            sceneHandle = SceneManager.ActiveSceneHandle;
            LiveObjects.Add(this);
            if (withTransform)
            {
                transformComponent = new Transform();
                transformComponent.Attach(this);
                ComponentList.Add(transformComponent);
            }
        }

        public Transform transform => transformComponent;

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfState;

        internal void SetActiveSelfRaw(bool value) => activeSelfState = value;

        public bool activeInHierarchy => !isDestroyed && activeSelfState && (transformComponent.parent == null || transformComponent.parent.gameObject.activeInHierarchy);

        public Scene scene
        {
            get
            {
                GameObject root = transform.root.gameObject;
                return root.keptOnLoad ? SceneManager.DontDestroyScene : SceneManager.SceneFromHandle(root.sceneHandle);
            }
        }

        /// <summary>
        /// This stub accepts any string as a tag, and CompareTag is a plain string comparison.
        /// Unity reports an error for a tag that is not defined in its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (value == activeSelfState || isDestroyed)
                return;
            bool wasActive = activeInHierarchy;
            activeSelfState = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive)
                PropagateActivation(isActive);
        }

        /// <summary>Sends Awake/OnEnable or OnDisable to this object and its children whose activeInHierarchy changed.</summary>
        internal void PropagateActivation(bool nowActive)
        {
            if (nowActive)
            {
                foreach (Component c in ComponentList.ToArray())
                {
                    if (c.isDestroyed || c.gameObject != this) continue;
                    c.WakeIfNeeded();
                    if (c is Behaviour b) b.UpdateEnabledState();
                }
            }
            else
            {
                foreach (Component c in ComponentList.ToArray())
                {
                    if (c is Behaviour b) b.UpdateEnabledState();
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in transformComponent.ChildList.ToArray())
            {
                if (!child.isDestroyed && child.gameObject.activeSelfState && child.parent == transformComponent)
                    child.gameObject.PropagateActivation(nowActive);
            }
        }

        #region Components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
                return transform;
            if (componentType == typeof(RectTransform))
            {
                if (transformComponent is RectTransform existing) return existing;
                var rt = new RectTransform();
                transformComponent.ReplaceWith(rt);
                return rt;
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
                throw new ArgumentException($"Cannot add component of type {componentType}");
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // This stub adds only the first type named by each RequireComponent. Unity also
                // adds m_Type1 and m_Type2.
                Type needed = require.m_Type0;
                if (needed != null && !needed.IsInterface && !needed.IsAbstract && GetComponent(needed) == null)
                    AddComponent(needed);
            }
            // Unlike Unity, this stub does not check DisallowMultipleComponent, so a second
            // component of such a type is added without complaint.
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.Attach(this);
            ComponentList.Add(component);
            if (activeInHierarchy)
            {
                component.WakeIfNeeded();
                if (component is Behaviour b) b.UpdateEnabledState();
            }
            return component;
        }

        /// <summary>Adds a component built by the cloner; messages come later.</summary>
        internal void AddClonedComponent(Component component)
        {
            component.Attach(this);
            ComponentList.Add(component);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => ComponentList.FirstOrDefault(c => !c.isDestroyed && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => ComponentList.Where(c => !c.isDestroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            SelfAndDescendants(includeInactive).SelectMany(go => go.GetComponents<T>()).ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false) =>
            SelfAndAncestors().Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.GetComponents<T>()).ToArray();

        private IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                yield break;
            yield return this;
            foreach (Transform child in transformComponent.ChildList.ToArray())
                foreach (GameObject go in child.gameObject.SelfAndDescendants(includeInactive))
                    yield return go;
        }

        private IEnumerable<GameObject> SelfAndAncestors()
        {
            for (Transform t = transformComponent; t != null; t = t.parent)
                yield return t.gameObject;
        }
        #endregion Components

        #region Destruction
        internal void DestroyComponent(Component component)
        {
            if (component.isDestroyed) return;
            if (component is Behaviour b) b.SendDisableIfEnabled();
            if (component is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
            if (component.awoken) MessageDispatcher.Send(component, "OnDestroy");
            component.isDestroyed = true;
            ComponentList.Remove(component);
        }

        internal void DestroyGameObject()
        {
            if (isDestroyed) return;
            var all = SelfAndDescendants(true).ToList();
            // OnDisable for all live behaviours first, then OnDestroy, as Unity does.
            foreach (GameObject go in all)
                foreach (Component c in go.ComponentList.ToArray())
                    if (c is Behaviour b) b.SendDisableIfEnabled();
            foreach (GameObject go in all)
            {
                foreach (Component c in go.ComponentList.ToArray())
                {
                    if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
                    if (c.awoken && !c.isDestroyed) MessageDispatcher.Send(c, "OnDestroy");
                    c.isDestroyed = true;
                }
            }
            transformComponent.SetParentWithoutMessages(null, false);
            foreach (GameObject go in all)
            {
                go.isDestroyed = true;
                LiveObjects.Remove(go);
            }
        }
        #endregion Destruction
    }
}
