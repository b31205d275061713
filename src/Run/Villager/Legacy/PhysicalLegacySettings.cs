/*
 * Holds a designer-editable asset that maps string keys to float inheritance chances for body
 * parts, exposed read-only through a property.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Villager.Legacy
{
    [CreateAssetMenu(fileName = "Physical Legacy Settings 01", menuName = "Kingdom/Legacy/Physical Legacy Settings")]
    public class PhysicalLegacySettings : SerializedScriptableObject
    {
        public Dictionary<string, float> BodyPartInheranceChances => this.bodyPartInheranceChances;

        /// <summary>
        /// There is no initializer, so the map stays null until the asset supplies it.
        /// </summary>
        [SerializeField]
        private Dictionary<string, float> bodyPartInheranceChances;
    }
}
