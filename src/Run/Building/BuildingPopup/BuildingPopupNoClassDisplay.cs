/*
 * For buildings without a main class, shows a type icon and a localized type name: "Illicit" for
 * illegal buildings and "Service" for all others. It also supplies the matching tooltip title and
 * description. ChangeBuilding picks the type id, and Refresh applies it. The object is active only
 * while the building's main class is null.
 */
using System;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TooltipClassInterface = TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;
using UnityEngine.UI;

using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Application.Localisation;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class BuildingPopupNoClassDisplay : DynamicLocalizedMonoBehaviour, TooltipClassInterface.ITooltipTitleClient, TooltipClassInterface.ITooltipClient, ITooltipDescriptionClient
    {
        #region Constants
        public static class Constants
        {
            public const string ServiceTypeId = "Service";
            public const string IllicitTypeId = "Illicit";
        }
        #endregion

        #region Properties
        public Building Building { get; protected set; }
        #endregion

        #region Events
        public event Action OnRefreshTooltip = delegate { };
        #endregion

        #region Serialized fields
        [SerializeField]
        Image typeIcon;
        [SerializeField]
        DataSpriteDictionary typeIconSprites;
        [SerializeField]
        TextMeshProUGUI typeName;
        [SerializeField]
        TPGenericTooltipDisplayer tooltipDisplayer;
        #endregion

        #region Fields
        /// <summary>
        /// Set by ChangeBuilding. It is used both to look up the icon sprite and to build the
        /// localization key.
        /// </summary>
        string buildingTypeId;
        #endregion

        #region Methods
        public virtual void ChangeBuilding(Building newBuilding)
        {
            if (newBuilding == Building)
                return;

            Building = newBuilding;
            if (Building is IllegalBuilding)
            {
                buildingTypeId = Constants.IllicitTypeId;
            }
            else
            {
                buildingTypeId = Constants.ServiceTypeId;
            }
        }

        public virtual void Refresh()
        {
            // Hides the whole display when the building has a main class. Building must already be
            // set.
            gameObject.SetActive(Building.BuildingProfile.BuildingMainClass == null);

            if (typeIcon != null && buildingTypeId != string.Empty)
            {
                typeIcon.sprite = typeIconSprites.GetSpriteById(buildingTypeId);
            }
            RefreshText();
            // Notifies the tooltip after the icon and text change.
            OnRefreshTooltip();
        }

        protected string GetLocaKey(string typeId)
        {
            // Example: the id "Illicit" gives the key "BuildingPopup_NoClassType_Illicit".
            return "BuildingPopup_NoClassType_" + typeId;
        }

        protected override void RefreshText()
        {
            // Skipped until ChangeBuilding has chosen a type id.
            if (typeName != null && !string.IsNullOrEmpty(buildingTypeId))
                typeName.text = Localizer.Get(GetLocaKey(buildingTypeId));
        }
        #endregion

        #region Tooltip methods

        /// <summary>
        /// A tooltip is offered only while a building is linked.
        /// </summary>
        public bool CanDisplayTooltip() => Building != null;

        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
            if (Building is IllegalBuilding)
            {
                return Localizer.Get("BuildingPopupTitle_ClassTooltip_Description_Illicit");
            }
            return Localizer.Get("BuildingPopupTitle_ClassTooltip_Description_Service");
        }

        public string GetTitleTooltipText()
        {
            if (Building is IllegalBuilding)
            {
                return Localizer.Get("BuildingPopupTitle_ClassTooltip_Title_Illicit");
            }
            return Localizer.Get("BuildingPopupTitle_ClassTooltip_Title_Service");
        }

        void Start()
        {
            // Registers this component as the tooltip displayer's content source.
            tooltipDisplayer.SetTooltipClient(this, true);
        }

        #endregion
    }
}
