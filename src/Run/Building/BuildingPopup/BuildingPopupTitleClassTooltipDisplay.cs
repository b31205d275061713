/*
 * Supplies the title and description of the tooltip shown over a building's main class in the
 * popup title. It registers itself with a tooltip displayer in Start. After that, ChangeBuilding
 * sets the building, and Refresh raises OnRefreshTooltip so that listeners can rebuild the text.
 * The text getters dereference LinkedBuilding, so they depend on CanDisplayTooltip returning false
 * while no building is linked.
 */
using System;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TooltipClassInterface = TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingPopup
{
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
    using System.Text;
    using TooltipClientInterfaces = Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;

    public class BuildingPopupTitleClassTooltipDisplay : MonoBehaviour, TooltipClassInterface.ITooltipTitleClient, ITooltipDescriptionClient
    {
        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer = null;
        [SerializeField] private TPLib.DataColorDictionary classColors = null;

        #region Delegates

        /// <summary>
        /// Starts with an empty handler so the Invoke in Refresh works even when nothing has
        /// subscribed.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };

        #endregion Delegates
        #region Public Properties

        public Building LinkedBuilding { get; private set; } = null;

        #endregion Public Properties

        #region Public Methods

        public void ChangeBuilding(Building newBuilding)
        {
            // Giving the same building again changes nothing, and unlike Refresh this method never
            // raises the tooltip event.
            if (newBuilding == this.LinkedBuilding)
            {
                return;
            }

            this.LinkedBuilding = newBuilding;
        }

        public void Refresh()
        {
            this.OnRefreshTooltip.Invoke();
        }

        public bool CanDisplayTooltip()
        {
            return this.LinkedBuilding != null;
        }

        /// <summary>
        /// Returns the main class's singular or plural localized name, or an empty string when the
        /// building has no main class. When the colour dictionary yields a hex code for the class
        /// id, the name is wrapped in a TextMeshPro colour tag; for example, code FF8800 gives
        /// "&lt;color=#FF8800&gt;Name&lt;/color&gt;". Otherwise the name is returned plain.
        /// </summary>
        public string GetClassLocalizedName(bool plural = false)
        {
            string className = this.LinkedBuilding.BuildingProfile.BuildingMainClass != null
                                ? Localizer.Get(plural ? this.LinkedBuilding.BuildingProfile.BuildingMainClass.PluralNameLocaKey : this.LinkedBuilding.BuildingProfile.BuildingMainClass.NameLocaKey)
                                : string.Empty;

            string classColorCode = this.classColors.GetColorHexCodeById(this.LinkedBuilding.BuildingProfile.BuildingMainClass?.Id ?? string.Empty);

            if (!string.IsNullOrEmpty(classColorCode))
            {
                className = $"<color=#{classColorCode}>" + className + "</color>";
            }

            return className;
        }

        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            StringBuilder descriptionTooltipTextBuilder = new StringBuilder();

            // Like the name getter, a missing main class yields an empty id.
            descriptionTooltipTextBuilder.AppendFormatLocalised("BuildingPopupTitle_ClassTooltip_Description",
                                                                GetClassLocalizedName(plural: true),
                                                                this.LinkedBuilding.BuildingProfile.BuildingMainClass?.Id ?? string.Empty);
            // The two line breaks leave a blank line between the general paragraph and the suffix
            // paragraph.
            descriptionTooltipTextBuilder.AppendLine();
            descriptionTooltipTextBuilder.AppendLine();

            // Noble buildings get their own suffix. Every other building gets the default suffix,
            // whose arguments add the linked work's main-class transition time between the plural
            // class name and the class id.
            if (this.LinkedBuilding is NobleBuilding)
            {
                descriptionTooltipTextBuilder.AppendFormatLocalised("BuildingPopupTitle_ClassTooltip_Description_NobleSuffix",
                                                                           GetClassLocalizedName(plural: true),
                                                                           this.LinkedBuilding.BuildingProfile.BuildingMainClass?.Id ?? string.Empty);
            }
            else
            {
                descriptionTooltipTextBuilder.AppendFormatLocalised("BuildingPopupTitle_ClassTooltip_Description_DefaultSuffix",
                                                                           GetClassLocalizedName(plural: true),
                                                                           this.LinkedBuilding.BuildingProfile.LinkedWork.MainClassTransitionTime,
                                                                           this.LinkedBuilding.BuildingProfile.BuildingMainClass?.Id ?? string.Empty);

            }

            return descriptionTooltipTextBuilder.ToString();
        }

        public string GetTitleTooltipText()
        {
            // The title uses the singular class name, while the description paragraphs use the
            // plural.
            return Localizer.Format("BuildingPopupTitle_ClassTooltip_Title", this.GetClassLocalizedName());
        }

        #endregion Public Methods

        #region Private Methods

        private void Start()
        {
            // Registers this object as the displayer's client once, at Start; later building
            // changes only update LinkedBuilding and raise the refresh event.
            this.tooltipDisplayer.SetTooltipClient(this, true);
        }

        #endregion Private Methods
    }
}
