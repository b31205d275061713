using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world for the whole process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Kingdom.Tests
{
    /// <summary>
    /// Base of the tests that build game objects: the world is emptied after each test.
    /// </summary>
    public abstract class WorldTest : IDisposable
    {
        public virtual void Dispose()
        {
            DG.Tweening.DOTween.KillAll();
            foreach (GameObject gameObject in UnityEngine.Object.FindObjectsOfType<GameObject>(true))
                UnityEngine.Object.DestroyImmediate(gameObject);
            // As the scene loader does after a load: the popups of the scene left are gone.
            Kingdom.Application.Generic.Popup.Popup.OpenedPopup.Clear();
            World.Step();
        }
    }

    /// <summary>
    /// What the Unity editor would do for a test: fill serialized fields, step frames.
    /// </summary>
    public static class World
    {
        public static void Step(int frames = 1, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames; i++)
                EngineLoop.Step(deltaTime);
        }

        public static T Set<T>(T target, string name, object value)
        {
            Field(target.GetType(), name).SetValue(target, value);
            return target;
        }

        public static TValue Get<TValue>(object target, string name) => (TValue)Field(target.GetType(), name).GetValue(target);

        private static FieldInfo Field(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(type.Name, name);
        }
    }
}
