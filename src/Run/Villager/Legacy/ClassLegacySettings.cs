/*
 * Holds a designer-editable asset whose only setting is a Vector2 range of class level
 * proportions, defaulting to 0.15 to 0.5.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Villager.Legacy
{
    [CreateAssetMenu(fileName = "Class Legacy Settings 01", menuName = "Kingdom/Legacy/Class Legacy Settings")]
    public class ClassLegacySettings : SerializedScriptableObject
    {
        public Vector2 ClassLevelProportionRange => this.classLevelProportionRange;

        [SerializeField]
        private Vector2 classLevelProportionRange = new Vector2(0.15f, 0.5f);
    }
}
