// Stand-in for the Unity engine (UnityEngine.Component, Behaviour, MonoBehaviour): components attached to a GameObject, enabled state, coroutines and Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject owner;
        internal bool awoken;

        public GameObject gameObject => owner;

        public Transform transform => owner?.transform;

        public override string name
        {
            get => owner != null ? owner.name : base.name;
            set { if (owner != null) owner.name = value; else base.name = value; }
        }

        public bool CompareTag(string tag) => owner.CompareTag(tag);

        internal virtual void Attach(GameObject gameObject)
        {
            owner = gameObject;
        }

        /// <summary>Sends Awake once, the first time the component is active in the hierarchy.</summary>
        internal void WakeIfNeeded()
        {
            if (awoken || isDestroyed) return;
            awoken = true;
            EngineLoop.Register(this);
            MessageDispatcher.Send(this, "Awake");
        }

        public T GetComponent<T>() => owner.GetComponent<T>();

        public T[] GetComponents<T>() => owner.GetComponents<T>();

        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        private bool enabledSelf = true;

        internal bool enabledSelfRaw { set => enabledSelf = value; }
        /// <summary>True between the OnEnable and OnDisable messages.</summary>
        internal bool enabledState;
        internal bool started;

        public bool enabled
        {
            get => enabledSelf;
            set
            {
                if (enabledSelf == value) return;
                enabledSelf = value;
                UpdateEnabledState();
            }
        }

        public bool isActiveAndEnabled => enabledState && !isDestroyed;

        internal void UpdateEnabledState()
        {
            if (isDestroyed) return;
            bool shouldBeEnabled = enabledSelf && awoken && gameObject != null && gameObject.activeInHierarchy;
            if (shouldBeEnabled == enabledState) return;
            enabledState = shouldBeEnabled;
            MessageDispatcher.Send(this, shouldBeEnabled ? "OnEnable" : "OnDisable");
        }

        internal void SendDisableIfEnabled()
        {
            if (!enabledState || isDestroyed) return;
            enabledState = false;
            MessageDispatcher.Send(this, "OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return CoroutineRunner.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => CoroutineRunner.Stop(this, routine);

        public void StopAllCoroutines() => CoroutineRunner.StopAll(this);

        public void Invoke(string methodName, float time) => InvokeScheduler.Add(this, methodName, time);

        public void CancelInvoke() => InvokeScheduler.Cancel(this, null);

        public void CancelInvoke(string methodName) => InvokeScheduler.Cancel(this, methodName);
    }
}
