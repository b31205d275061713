/*
 * Editor asset holding an array of tutorial entry groups and exposing it unchanged.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Tutorial
{
    [CreateAssetMenu(fileName = "Tutorial Entry Groups 01", menuName = "Kingdom/Tutorial/New Tutorial Entry Groups")]
    public class TutorialEntryGroups : SerializedScriptableObject
    {
        [SerializeField] private TutorialEntryGroup[] groups;

        public TutorialEntryGroup[] Groups => groups;
    }
}
