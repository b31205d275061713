// Replacement for the studio's TPLib library (TPLib.Localization.LanguageLabel): a text shown in the font of a given language (e.g. a language's own name).
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace TPLib.Localization
{
    public class LanguageLabel : SerializedMonoBehaviour
    {
        [SerializeField] private TMP_Text text;
        [SerializeField] private Dictionary<string, TMP_FontAsset> fontsByLanguage = new Dictionary<string, TMP_FontAsset>();

        public TMP_Text Text => text != null ? text : text = GetComponent<TMP_Text>();

        /// <summary>Shows the text in the font of this language (unchanged when the language has none).</summary>
        public void SetTargettedLanguage(string language)
        {
            if (language != null && fontsByLanguage.TryGetValue(language, out TMP_FontAsset font) && font != null && Text != null)
                Text.font = font;
        }
    }
}
