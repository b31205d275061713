/*
 * Asset holding the base scores GetInheritanceScore gives to children, full siblings and
 * half-siblings; age is added on top, so the default values of 10000, 1000 and 100 keep that order
 * for any age under 900.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace Kingdom.Run.Villager.Legacy
{
    [CreateAssetMenu(fileName = "Title Heredity Settings 01", menuName = "Kingdom/Legacy/Title Heredity Settings", order = 0)]
    public class TitleHereditySettings : SerializedScriptableObject
    {
        [SerializeField]
        private int childHeredityScore = 10000;
        [SerializeField]
        private int siblingHeredityScore = 1000;
        [SerializeField]
        [Tooltip("Used when the villager share a royal parent but have not the same second parent.")]
        private int halfSiblingHeredityScore = 100;

        public int ChildHeredityScore => childHeredityScore;
        public int SiblingHeredityScore => siblingHeredityScore;
        public int HalfSiblingHeredityScore => halfSiblingHeredityScore;
    }
}
