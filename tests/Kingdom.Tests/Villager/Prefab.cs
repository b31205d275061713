using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Kingdom.Tests.Villager
{
    /// <summary>
    /// A display built as its prefab holds it: every serialized field of a component type the
    /// test leaves unset gets the plainest part (a child object with that component, wired the
    /// same way; a field of an enclosing game part's type points back to it). A part is of the
    /// subclass in Kinds that fits, else of its own type, or if that is abstract of its only
    /// subclass. Arrays, lists, dictionaries and texts start empty as Unity loads them, and plain
    /// serialized objects are made when their type is in Kinds; data (assets, settings) stays for
    /// the test to give. The whole wakes once wired.
    /// </summary>
    internal static class Prefab
    {
        /// <summary>The subclasses that the prefabs being built hold for abstract parts.</summary>
        public static System.Type[] Kinds = new System.Type[0];

        /// <summary>The data assets (sprite tables...) the prefabs being built hold wherever a field takes their type.</summary>
        public static object[] Data = new object[0];

        /// <summary>The fields the prefabs being built leave empty (parts the code only reaches when set).</summary>
        public static string[] Unset = new string[0];

        public static T Build<T>(System.Action<T> fill = null) where T : Component
        {
            GameObject root = new GameObject(typeof(T).Name);
            root.SetActive(false);
            try
            {
                T display = Wired(root.AddComponent<T>(), fill);
                root.SetActive(true);
                return display;
            }
            finally
            {
                (Kinds, Unset, Data) = (new System.Type[0], new string[0], new object[0]);
            }
        }

        /// <summary>A part inside a display still being built (it wakes with it).</summary>
        public static T Part<T>(Component parent, System.Action<T> fill = null) where T : Component => Wired(Child(parent.transform, typeof(T).Name).AddComponent<T>(), fill);

        private static T Wired<T>(T part, System.Action<T> fill) where T : Component
        {
            fill?.Invoke(part);
            Wire(part, new System.Collections.Generic.List<Component> { part }, 0);
            return part;
        }

        /// <summary>
        /// What the run's scene holds around its popups: the UILinker with the popups they check and
        /// a sleeping villager filter bar, the input manager, the text formatter.
        /// </summary>
        public static Kingdom.Application.Generic.UILinker Scene()
        {
            Kingdom.Application.Generic.UILinker linker = Kingdom.Tests.Town.TownWorld.Linker();
            World.Set(linker, "constructionPopup", linker.VillagerPopup.gameObject.AddComponent<Kingdom.Run.Building.Construction.ConstructionPopup.ConstructionPopup>());
            GameObject filterBar = new GameObject("VillagerFilterBar");
            filterBar.SetActive(false);
            World.Set(linker, "villagerFilterBar", filterBar.AddComponent<Kingdom.Run.Villager.FilterBar.VillagerFilterBar>());
            Kingdom.Tests.Town.TownWorld.Input();
            World.Set(new GameObject("Text").AddComponent<Kingdom.Application.Localisation.TextFormattingManager>(), "textFormatter", ScriptableObject.CreateInstance<Kingdom.Application.Localisation.TextFormatting.TextFormatter>());
            return linker;
        }

        /// <summary>An empty child object of a part.</summary>
        private static GameObject Child(Transform parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent);
            return child;
        }

        private static void Wire(Component part, System.Collections.Generic.List<Component> chain, int depth) => Wire(part, part, chain, depth);

        /// <summary>Fills the serialized fields of a part, or of a plain serialized object (target) the part holds.</summary>
        private static void Wire(object target, Component part, System.Collections.Generic.List<Component> chain, int depth)
        {
            for (System.Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || field.IsInitOnly || field.IsNotSerialized || Unset.Contains(field.Name) || field.GetValue(target) is object value && !(value is UnityEngine.Object asset && asset == null))
                        continue;
                    System.Type fieldType = field.FieldType;
                    if (Data.FirstOrDefault(fieldType.IsInstanceOfType) is object data)
                        field.SetValue(target, data);
                    else if (fieldType == typeof(GameObject))
                        field.SetValue(target, Child(part.transform, field.Name));
                    else if (fieldType.IsArray)
                        field.SetValue(target, System.Array.CreateInstance(fieldType.GetElementType(), 0));
                    else if (fieldType.IsGenericType && (fieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>) || fieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.Dictionary<,>)))
                        field.SetValue(target, System.Activator.CreateInstance(fieldType));
                    else if (fieldType == typeof(string))
                        field.SetValue(target, "");
                    else if (Kinds.Contains(fieldType) && !typeof(Component).IsAssignableFrom(fieldType) && depth < 8)
                    {
                        object plain = System.Activator.CreateInstance(fieldType);
                        field.SetValue(target, plain);
                        Wire(plain, part, chain, depth + 1);
                    }
                    else if (typeof(Component).IsAssignableFrom(fieldType) && depth < 8)
                    {
                        System.Type[] subclasses = fieldType.Assembly.GetTypes().Where(t => !t.IsAbstract && fieldType.IsAssignableFrom(t)).ToArray();
                        fieldType = Kinds.FirstOrDefault(fieldType.IsAssignableFrom) ?? (!fieldType.IsAbstract ? fieldType : subclasses.Length == 1 ? subclasses[0] : null);
                        if (fieldType == null)
                            continue;
                        Component enclosing = chain.Find(fieldType.IsInstanceOfType)
                            ?? (fieldType.Assembly == typeof(Kingdom.Run.Building.Building).Assembly ? part.gameObject.GetComponentsInParent<Component>(true).FirstOrDefault(fieldType.IsInstanceOfType) : null);
                        if (enclosing != null)
                        {
                            field.SetValue(target, enclosing);
                            continue;
                        }
                        // A UI toggle or button sits on the part's own object when it has none yet, as a
                        // clickable display (ExtendedToggle...) finds it there.
                        GameObject child = typeof(UnityEngine.UI.Selectable).IsAssignableFrom(fieldType) && fieldType.Assembly == typeof(UnityEngine.UI.Selectable).Assembly && part.GetComponent<UnityEngine.UI.Selectable>() == null ? part.gameObject : Child(part.transform, field.Name);
                        Component sub = typeof(Transform).IsAssignableFrom(fieldType) ? child.GetComponent(fieldType) ?? child.AddComponent(fieldType) : child.AddComponent(fieldType);
                        field.SetValue(target, sub);
                        chain.Add(sub);
                        Wire(sub, chain, depth + 1);
                        chain.Remove(sub);
                    }
                }
        }
    }
}
