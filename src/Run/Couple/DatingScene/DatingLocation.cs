/*
 * Asset for one place where a date can happen, holding its id, a table of background sprites keyed
 * by string, and localisation keys built by appending the id to fixed prefixes.
 */
using Kingdom.Application.Generic.ScriptableData;
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingScene
{
    [CreateAssetMenu(fileName = "Dating Location 01", menuName = "Kingdom/Couple/Dating Location", order = 0)]
    public class DatingLocation : SerializedScriptableObject, IIdentifiableScriptableObject
    {
        [SerializeField]
        private string id;

        [SerializeField]
        private Dictionary<string, Sprite> backgrounds = new Dictionary<string, Sprite>();

        public string Id => id;
        public string IdentifierId => id;

        public bool IdentifierIdVisible => false;

        public Dictionary<string, Sprite> Backgrounds => backgrounds;


        /// <summary>
        /// For an id of "Park" this gives "Dating_Location_Description_Park".
        /// </summary>
        public string DescriptionLocaKey => "Dating_Location_Description_" + id;

        /// <summary>
        /// The place transition step reads one of these two keys, depending on whether the previous
        /// scene's answer was correct.
        /// </summary>
        public string RightTransitionLocaKey => "Dating_Location_RightAnswerTransition_" + id;
        public string WrongTransitionLocaKey => "Dating_Location_WrongAnswerTransition_" + id;
    }
}
