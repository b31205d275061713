// Replacement for the studio's Framework library (Framework.UnitySerializedDictionary<TKey,TValue>): a Dictionary that the engine's serializer can store, as a list of keys and a list of values.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// The engine's serializer stores lists, not dictionaries: before the object is written its
    /// entries are put into two lists, and after it is read the dictionary is rebuilt from them.
    /// The game derives a non-generic class from it for each key and value type.
    /// </summary>
    [Serializable]
    public class UnitySerializedDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
        [SerializeField] private List<TKey> keyData = new List<TKey>();
        [SerializeField] private List<TValue> valueData = new List<TValue>();

        public void OnBeforeSerialize()
        {
            keyData.Clear();
            valueData.Clear();
            foreach (KeyValuePair<TKey, TValue> entry in this)
            {
                keyData.Add(entry.Key);
                valueData.Add(entry.Value);
            }
        }

        public void OnAfterDeserialize()
        {
            Clear();
            for (int i = 0; i < keyData.Count && i < valueData.Count; i++)
                this[keyData[i]] = valueData[i];
        }
    }
}
