// Replacement for the studio's TPLib library (TPLib.Localization.Fonts: LocalizedFont, FontLocalizedParent, SimpleFontLocalizedParent, ComplexFontLocalizedParent): texts whose font follows the current language.
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace TPLib.Localization.Fonts
{
    /// <summary>A text whose font is set by its FontLocalizedParent for the current language.</summary>
    public class LocalizedFont : MonoBehaviour
    {
        [SerializeField] private TMP_Text text;

        public TMP_Text Text => text != null ? text : text = GetComponent<TMP_Text>();

        public void SetFont(TMP_FontAsset font)
        {
            if (font != null && Text != null)
                Text.font = font;
        }
    }

    /// <summary>
    /// Gives its children (LocalizedFont) the font of the current language: on RefreshChildren, and on each language
    /// change while registered (RegisterChildren, done when enabled; UnregisterChildren, done when disabled). A language
    /// with no font leaves the texts as they are.
    /// </summary>
    public abstract class FontLocalizedParent : SerializedMonoBehaviour
    {
        bool registered;

        public abstract void RefreshChildren();

        /// <summary>Gives a LocalizedFont to every text under the parent's objects that lacks one, and takes them as children.</summary>
        public abstract void TurnObjectsToILocalizedFont();

        public virtual void RegisterChildren()
        {
            if (registered)
                return;
            registered = true;
            Localizer.onLocalize += RefreshChildren;
        }

        public virtual void UnregisterChildren()
        {
            if (!registered)
                return;
            registered = false;
            Localizer.onLocalize -= RefreshChildren;
        }

        protected virtual void OnEnable()
        {
            RegisterChildren();
            RefreshChildren();
        }

        protected virtual void OnDisable()
        {
            UnregisterChildren();
        }

        protected static void Refresh(IEnumerable<LocalizedFont> children, Dictionary<string, TMP_FontAsset> fonts)
        {
            if (fonts == null || Localizer.language == null || !fonts.TryGetValue(Localizer.language, out TMP_FontAsset font))
                return;
            foreach (LocalizedFont child in children)
            {
                if (child != null)
                    child.SetFont(font);
            }
        }

        protected static IEnumerable<LocalizedFont> LocalizedFontsUnder(GameObject root)
        {
            foreach (TMP_Text text in root.GetComponentsInChildren<TMP_Text>(true))
            {
                LocalizedFont localizedFont = text.GetComponent<LocalizedFont>();
                yield return localizedFont != null ? localizedFont : text.gameObject.AddComponent<LocalizedFont>();
            }
        }
    }

    /// <summary>One set of children sharing the fonts by language.</summary>
    public class SimpleFontLocalizedParent : FontLocalizedParent
    {
        [SerializeField] private Dictionary<string, TMP_FontAsset> fontsByLanguage = new Dictionary<string, TMP_FontAsset>();
        [SerializeField] private List<LocalizedFont> children = new List<LocalizedFont>();

        public void AddChild(LocalizedFont child)
        {
            if (child != null && !children.Contains(child))
                children.Add(child);
        }

        public override void RefreshChildren() => Refresh(children, fontsByLanguage);

        public override void TurnObjectsToILocalizedFont()
        {
            foreach (LocalizedFont child in LocalizedFontsUnder(gameObject))
                AddChild(child);
            RefreshChildren();
        }
    }

    /// <summary>
    /// Children in groups by key, each group with its fonts by language. TargetKey names the group that
    /// TurnObjectsToILocalizedFont, RegisterChildren and UnregisterChildren act on; only registered groups are refreshed.
    /// </summary>
    public class ComplexFontLocalizedParent : FontLocalizedParent
    {
        [SerializeField] private Dictionary<string, Dictionary<string, TMP_FontAsset>> fontsByKeyAndLanguage = new Dictionary<string, Dictionary<string, TMP_FontAsset>>();

        readonly Dictionary<string, List<GameObject>> objectsByKey = new Dictionary<string, List<GameObject>>();
        readonly Dictionary<string, List<LocalizedFont>> childrenByKey = new Dictionary<string, List<LocalizedFont>>();
        readonly HashSet<string> registeredKeys = new HashSet<string>();

        public string TargetKey { get; set; }

        public bool TryAddChild(string key, GameObject child)
        {
            List<GameObject> objects = ObjectsOf(key);
            if (child == null || objects.Contains(child))
                return false;
            objects.Add(child);
            return true;
        }

        public bool TryRemoveChild(string key, GameObject child)
        {
            if (child == null || !objectsByKey.TryGetValue(key, out List<GameObject> objects) || !objects.Remove(child))
                return false;
            if (childrenByKey.TryGetValue(key, out List<LocalizedFont> children))
                children.RemoveAll(font => font == null || font.gameObject == child || font.transform.IsChildOf(child.transform));
            return true;
        }

        /// <summary>Refreshes the TargetKey group from now on.</summary>
        public override void RegisterChildren()
        {
            if (TargetKey != null)
                registeredKeys.Add(TargetKey);
            base.RegisterChildren();
        }

        /// <summary>Stops refreshing the TargetKey group.</summary>
        public override void UnregisterChildren()
        {
            if (TargetKey != null)
                registeredKeys.Remove(TargetKey);
            if (registeredKeys.Count == 0)
                base.UnregisterChildren();
        }

        public override void RefreshChildren()
        {
            foreach (string key in registeredKeys)
            {
                if (childrenByKey.TryGetValue(key, out List<LocalizedFont> children))
                    Refresh(children, fontsByKeyAndLanguage.TryGetValue(key, out Dictionary<string, TMP_FontAsset> fonts) ? fonts : null);
            }
        }

        public override void TurnObjectsToILocalizedFont()
        {
            if (TargetKey == null)
                return;
            List<LocalizedFont> children = new List<LocalizedFont>();
            foreach (GameObject root in ObjectsOf(TargetKey))
            {
                if (root != null)
                    children.AddRange(LocalizedFontsUnder(root));
            }
            childrenByKey[TargetKey] = children;
        }

        List<GameObject> ObjectsOf(string key)
        {
            if (!objectsByKey.TryGetValue(key, out List<GameObject> objects))
                objectsByKey[key] = objects = new List<GameObject>();
            return objects;
        }
    }
}
