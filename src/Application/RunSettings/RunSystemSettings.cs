/*
 * Identifiable asset for one run system that difficulties can be set on. It holds the id that keys
 * the difficulty dictionary in RunSettings and forms the system's localization key, plus a list of
 * modifier text descriptions.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.ScriptableData;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Application.RunSettings
{
    [CreateAssetMenu(fileName = "Run System Settings", menuName = "Kingdom/Application/Run Settings/Run System Settings")]
    public class RunSystemSettings : SerializedScriptableObject, IIdentifiableScriptableObject
    {
        #region Variables
        // Start variables serialized
        [SerializeField, Tooltip("The id is used as a suffix to find the localized text key of the system")]
        protected string id;
        /// <summary>
        /// May be left null; ModifiersTextDescriptionNb then reports 0 while
        /// ModifiersTextDescription still returns null.
        /// </summary>
        [SerializeField] protected RunDifficultyModifiersTextDescription[] modifiersTextDescription = null;
        // End variables serialized

        #region IIdentifiableScriptableObject
        public string Id => id;
        public string IdentifierId => Id;
        public bool IdentifierIdVisible => true;
        #endregion

        #endregion

        #region Properties
        /// <summary>
        /// Returns 0 instead of throwing when the array is unassigned.
        /// </summary>
        public int ModifiersTextDescriptionNb
        {
            get
            {
                if(modifiersTextDescription == null)
                {
                    return 0;
                }

                return modifiersTextDescription.Length;
            }
        }
        public RunDifficultyModifiersTextDescription[] ModifiersTextDescription => modifiersTextDescription;
        /// <summary>
        /// With id "Army", the key is "MainMenu_RunSettings_System_Army".
        /// </summary>
        public string NameLocaKey => $"MainMenu_RunSettings_System_{Id}";
        #endregion
    }
}
