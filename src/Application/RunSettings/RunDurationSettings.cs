/*
 * Asset for one run-length option: an id, tooltip text keys and a maximum duration. It supplies
 * the localized title, the description and a total-value line for tooltips, and reuses the title
 * key as its name key.
 */
using Kingdom.Application.Generic.ScriptableData;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Sirenix.OdinInspector;
using System;
using TPLib;
using UnityEngine;
using Localization = TPLib.Localization;

namespace Kingdom.Application.RunSettings
{
    [CreateAssetMenu(fileName = "Run Duration Settings", menuName = "Kingdom/Application/Run Settings/Run Duration Settings", order = 0)]
    public class RunDurationSettings : SerializedScriptableObject, IIdentifiableScriptableObject, ITooltipDescriptionClient, ITooltipValueClient
    {
        #region Events
        
        /// <summary>
        /// Starts as an empty delegate, so invoking it needs no null check. Nothing in this class
        /// raises it.
        /// </summary>
        public event Action OnRefreshTooltip = delegate () { };

        #endregion

        #region Fields

        [SerializeField] private string id;
        
        [SerializeField] private string tooltipTitleTextKey;
        [SerializeField] private string tooltipDescriptionTextKey;
        [SerializeField] private int maxDuration = 70;

        #endregion

        #region Properties

        public string Id { get { return id; } }
        public string IdentifierId { get { return Id; } }
        public bool IdentifierIdVisible { get { return true; } }
        public int MaxDuration { get { return maxDuration; } }
        public string NameLocaKey { get { return tooltipTitleTextKey; } }

        #endregion

        #region Methods

        #region Tooltip Methods

        public bool CanDisplayTooltip() { return true; }
        public string GetTitleTooltipText() { return Localization.Localizer.Get(tooltipTitleTextKey); }
        /// <summary>
        /// The localized string is converted implicitly to StringCanDisplayTrait on return.
        /// </summary>
        public StringCanDisplayTrait GetDescriptionTooltipText() { return Localization.Localizer.Get(tooltipDescriptionTextKey); }

        public string GetTotalValueTooltipText()
        {
            // MaxDuration is the only format argument. With the default of 70, the localized
            // template's placeholder receives 70.
            string totalValueText = Localization.Localizer.Format("MainMenu_RunSettings_DurationTooltip_Years", new System.Object[] { MaxDuration });

            return totalValueText;
        }

        #endregion

        #endregion
    }
}
