/*
 * Editor asset that groups tutorial entries under one localisation title key; it only stores and
 * exposes the entries array and the key.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Tutorial
{
    [CreateAssetMenu(fileName = "Tutorial Entry Group 01", menuName = "Kingdom/Tutorial/New Tutorial Entry Group")]
    public class TutorialEntryGroup : SerializedScriptableObject
    {
        [SerializeField] private TutorialEntry[] entries;

        [SerializeField] private string titleTextKey;
        
        public TutorialEntry[] Entries => entries;
        public string TitleLocaKey => titleTextKey;
    }
}
