// Stand-in for the Odin Inspector plug-in (Sirenix.OdinInspector): the inspector attributes as plain attributes, and the serialized base classes.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>A MonoBehaviour whose fields Odin serializes; here a plain MonoBehaviour.</summary>
    public abstract class SerializedMonoBehaviour : UnityEngine.MonoBehaviour
    {
    }

    /// <summary>A ScriptableObject whose fields Odin serializes; here a plain ScriptableObject.</summary>
    public abstract class SerializedScriptableObject : UnityEngine.ScriptableObject
    {
    }

    public enum TitleAlignments
    {
        Left,
        Split,
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class BoxGroupAttribute : Attribute
    {
        public BoxGroupAttribute(string group = "_DefaultBoxGroup") { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ReadOnlyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public class RequiredAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public class HideLabelAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public class TitleAttribute : Attribute
    {
        public TitleAttribute(string title, TitleAlignments titleAlignment = TitleAlignments.Left) { }
    }
}
