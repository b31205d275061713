// Replacement for the studio's TPLib library (TPLib.DataColor, DataColorDictionary, DataColorTable, DataSpriteDictionary, DataSpriteTable, DataStringTable, DataFloatToIntTable): small data assets of colors, sprites, strings and thresholds.
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace TPLib
{
    /// <summary>One color kept as an asset.</summary>
    [CreateAssetMenu(menuName = "TP Lib/Data/Color")]
    public class DataColor : ScriptableObject
    {
        [SerializeField] private Color color = Color.white;

        public Color _Color => color;

        /// <summary>The color as RRGGBBAA, for rich text.</summary>
        public string _HexCode => ColorUtility.ToHtmlStringRGBA(color);
    }

    /// <summary>Colors by id.</summary>
    [CreateAssetMenu(menuName = "TP Lib/Data/Color Dictionary")]
    public class DataColorDictionary : SerializedScriptableObject
    {
        [SerializeField] private Dictionary<string, Color> colors = new Dictionary<string, Color>();

        /// <summary>The color of the id; null, with a warning, when there is none.</summary>
        public Color? GetColorById(string id)
        {
            if (id != null && colors.TryGetValue(id, out Color color))
                return color;
            Debug.LogWarning($"{name}: no color with id {id}.", this);
            return null;
        }

        /// <summary>The color of the id as RRGGBBAA, for rich text (white when there is none).</summary>
        public string GetColorHexCodeById(string id) => ColorUtility.ToHtmlStringRGBA(GetColorById(id) ?? Color.white);
    }

    /// <summary>Colors by index.</summary>
    [CreateAssetMenu(menuName = "TP Lib/Data/Color Table")]
    public class DataColorTable : ScriptableObject
    {
        [SerializeField] private Color[] colors = Array.Empty<Color>();

        public Color[] _Colors => colors;

        public Color GetColorAt(int index) => colors[index];
    }

    /// <summary>Sprites by id.</summary>
    [CreateAssetMenu(menuName = "TP Lib/Data/Sprite Dictionary")]
    public class DataSpriteDictionary : SerializedScriptableObject
    {
        [SerializeField] private Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        /// <summary>The sprite of the id; null, with a warning, when there is none.</summary>
        public Sprite GetSpriteById(string id)
        {
            if (id != null && sprites.TryGetValue(id, out Sprite sprite))
                return sprite;
            Debug.LogWarning($"{name}: no sprite with id {id}.", this);
            return null;
        }
    }

    /// <summary>Sprites by index.</summary>
    [CreateAssetMenu(menuName = "TP Lib/Data/Sprite Table")]
    public class DataSpriteTable : ScriptableObject
    {
        [SerializeField] private Sprite[] sprites = Array.Empty<Sprite>();

        public Sprite[] _Sprites => sprites;

        public Sprite GetSpriteAt(int index) => sprites[index];
    }

    /// <summary>Strings by index.</summary>
    [CreateAssetMenu(menuName = "TP Lib/Data/String Table")]
    public class DataStringTable : ScriptableObject
    {
        [SerializeField] private string[] strings = Array.Empty<string>();

        public string[] _Strings => strings;

        public string GetStringAt(int index) => strings[index];
    }

    /// <summary>Whole numbers by threshold: a value maps to the number of the highest threshold it reaches.</summary>
    [CreateAssetMenu(menuName = "TP Lib/Data/Float To Int Table")]
    public class DataFloatToIntTable : ScriptableObject
    {
        [Serializable]
        public class Entry
        {
            public float Threshold;
            public int Value;
        }

        [SerializeField] private Entry[] entries = Array.Empty<Entry>();

        /// <summary>The number of the highest threshold not above the value (the lowest threshold's number below them all).</summary>
        public int GetValue(float value)
        {
            Entry found = null;
            foreach (Entry entry in entries)
            {
                if (entry.Threshold <= value && (found == null || entry.Threshold >= found.Threshold))
                    found = entry;
            }

            if (found == null)
            {
                foreach (Entry entry in entries)
                {
                    if (found == null || entry.Threshold < found.Threshold)
                        found = entry;
                }
            }

            return found?.Value ?? 0;
        }
    }
}
