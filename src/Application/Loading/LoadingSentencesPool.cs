/*
 * Keeps a list of sentence keys in a ScriptableObject and hands them out in random order without
 * repeats until every key has been used, then refills. Init copies the serialized reference list
 * into the working list, leaving the reference list itself untouched.
 */
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Application.Loading
{
    [CreateAssetMenu(fileName = "LoadingSentences", menuName = "Kingdom/Application/Loading/Loading", order = 0)]
    public class LoadingSentencesPool : SerializedScriptableObject
    {
        [SerializeField]
        private float delay;
        public float Delay => delay;

        [SerializeField]
        private List<string> refSentencesKeys = new();
        private List<string> usedSentencesKeys = new();

        /// <summary>
        /// Provides a new loading sentence from the pool.
        /// </summary>
        /// <returns><see cref="string"/> - the loading sentence.</returns>
        public string GetLoadedSentences()
        {
            // An exhausted working list refills itself, so with three keys each run of three calls
            // returns all three keys once.
            if (usedSentencesKeys.Count == 0)
                Init();
            int i = Random.Range(0, usedSentencesKeys.Count);
            var sentence = usedSentencesKeys[i];
            usedSentencesKeys.Remove(sentence);
            return sentence;
        }

        public void Init()
        {
            usedSentencesKeys = new List<string>(refSentencesKeys);
        }
    }
}
