// Stand-in for the Unity engine (UnityEngine.ScriptableObject): data assets made with CreateInstance.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal bool enabledState;

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            asset.name = string.Empty;
            asset.Wake();
            return asset;
        }

        internal void Wake()
        {
            MessageDispatcher.Send(this, "Awake");
            enabledState = true;
            MessageDispatcher.Send(this, "OnEnable");
        }

        internal override Object CloneObject()
        {
            var clone = (ScriptableObject)Activator.CreateInstance(GetType(), true);
            SerializedFieldCopier.CopyFields(this, clone, null);
            clone.Wake();
            return clone;
        }

        internal void DestroyAsset()
        {
            if (enabledState)
            {
                enabledState = false;
                MessageDispatcher.Send(this, "OnDisable");
            }
            MessageDispatcher.Send(this, "OnDestroy");
            isDestroyed = true;
        }
    }
}
