/*
 * Extends the generic ScriptableObjectsItems<Trait> collection asset with inspector links to three
 * specific traits, the homeless, one-eyed and sad traits. Each is exposed through a read-only
 * property.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Kingdom.Application.Generic.ScriptableData;

namespace Kingdom.Run.Villager.Trait
{
    [CreateAssetMenu(fileName = "Trait Items 01", menuName = "Kingdom/Trait/New Trait Items", order = 0)]
    public class ScriptableObjectsTraitItems : ScriptableObjectsItems<Trait>
    {
        #region Fields

        /// <summary>
        /// These links are set in the inspector and stay null until they are assigned there.
        /// </summary>
        [SerializeField,Header("Links to special traits")]
        private Trait homelessTrait;
        [SerializeField]
        private Trait oneEyedTrait;
        [SerializeField]
        private Trait sadTrait;

        #endregion

        #region Properies

        public Trait HomelessTrait => homelessTrait;
        public Trait OneEyedTrait => oneEyedTrait;

        public Trait SadTrait => sadTrait;

        #endregion
    }
}
