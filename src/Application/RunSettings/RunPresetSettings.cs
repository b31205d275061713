/*
 * Identifiable asset describing a run difficulty preset: an id, a flag marking the preset as
 * customized, and a per-system difficulty list. RunSettings uses the list only when the preset is
 * not customized. The id also forms the localization keys used for the tooltip title and
 * description.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.ScriptableData;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Sirenix.OdinInspector;
using System;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Application.RunSettings
{
    [CreateAssetMenu(fileName = "Run Preset Settings", menuName = "Kingdom/Application/Run Settings/Run Preset Settings")]
    public class RunPresetSettings : SerializedScriptableObject, IIdentifiableScriptableObject, ITooltipTitleClient, ITooltipDescriptionClient
    {
        #region Variables
        // Start variables serialized

        #region IIdentifiableScriptableObject
        [SerializeField] protected string id;
        /// <summary>
        /// The id serves as the lookup key stored in saves and as the suffix of both localization
        /// keys, so renaming it changes both.
        /// </summary>
        public string Id => id;
        public string IdentifierId => Id;
        public bool IdentifierIdVisible => true;
        #endregion

        // Serialized
        [SerializeField] protected bool isCustomized = false;
        /// <summary>
        /// Read by RunSettings.Init to fill the system difficulties when the preset is not
        /// customized; when it is customized, RunSettings uses its own reference list instead.
        /// </summary>
        [SerializeField] protected RunSystemDifficulty[] systemsDifficulties = null;

        // End variables serialized
        #endregion

        #region Properties
        public string NameLocaKey => $"MainMenu_RunSettings_DifficultyPreset_{id}";
        public RunSystemDifficulty[] SystemsDifficulties => systemsDifficulties;
        #endregion

        #region Tooltip
        public bool CanDisplayTooltip()
        {
            return true;
        }

        public string GetTitleTooltipText()
        {
            // With id "Hard", the title key is "MainMenu_RunSettings_DifficultyPreset_Hard".
            return Localizer.Get(NameLocaKey);
        }


        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            return Localizer.Get(TooltipDescriptionLocaKey);
        }

        /// <summary>
        /// The empty delegate lets the event be invoked without a null check even when nothing has
        /// subscribed.
        /// </summary>
        public event Action OnRefreshTooltip = delegate { };

        #endregion

        /// <summary>
        /// With id "Hard", this gives
        /// "MainMenu_RunSettings_DifficultyPresetTooltip_Hard_Description".
        /// </summary>
        public string TooltipDescriptionLocaKey => $"MainMenu_RunSettings_DifficultyPresetTooltip_{id}_Description";

        public bool IsCustomized => isCustomized;
    }
}
