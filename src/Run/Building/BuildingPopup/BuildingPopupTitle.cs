/*
 * Fills the title area of a building popup for one building. Refresh stores the building, sets the
 * localized name and the background sprite, then passes the same building, or its profile's main
 * class, main stat or primary skill, to each child display and refreshes it. The background sprite
 * is looked up by the building's runtime type name. If the lookup gives nothing, it falls back to
 * the sprite that was on the image when Awake ran, so Awake must run before the first Refresh for
 * that fallback to exist.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TPLib;
using Kingdom.Run.Stat.Display;
using Kingdom.Run.Building.Display;
using Kingdom.Application.Localisation;
using TPLib.Localization;
using Kingdom.Run.Villager.Class.Display;
using Kingdom.Run.Building.BuildingPopup.EffectDataDisplay;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class BuildingPopupTitle : DynamicLocalizedMonoBehaviour
    {
        [SerializeField] private Image popupTitleBG = null;
        [SerializeField] private DataSpriteDictionary buildingTitleBGSprites = null;
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private BuildingOrnamentDisplay ornamentImage = null;
        [SerializeField] private ClassDisplay classDisplay = null;
        [SerializeField] private BuildingPopupNoClassDisplay noClassDisplay = null;
        [SerializeField] private StatDisplay buildingStatDisplay = null;
        [SerializeField] private StatDisplay primaryStatDisplay = null;
        [SerializeField] private ConditionEffectDataDisplayGroup conditionGroup = null;
        [SerializeField] private ProductionEffectDataDisplayGroup productionGroup = null;
        [SerializeField] private BuildingPopupTitleServiceDisplay buildingPopupTitleServiceDisplay = null;
        [SerializeField] private BuildingPopupTitleClassTooltipDisplay buildingClassTooltipDisplay = null;
        [SerializeField] private BuildingPopupTitleSkillTooltipDisplay buildingSkillTooltipDisplay = null;
        [SerializeField] private BuildingPopupTitleStatTooltipDisplay buildingStatTooltipDisplay = null;

        private Sprite defaultPopupTitleBG = null;
        /// <summary>
        /// Building shown by the last Refresh; RefreshText reads it, which is why Refresh assigns
        /// it before refreshing the text.
        /// </summary>
        private Run.Building.Building popupBuilding = null;

        public void Refresh(Run.Building.Building building)
        {
            this.popupBuilding = building;

            this.RefreshText();

            if (this.popupTitleBG != null)
            {
                if (this.buildingTitleBGSprites != null)
                {
                    // The key is the concrete class name of the building object, so an
                    // IllegalBuilding instance looks up "IllegalBuilding" rather than a base type
                    // name.
                    this.popupTitleBG.sprite = this.buildingTitleBGSprites.GetSpriteById(this.popupBuilding.GetType().Name);
                }
                // A missing dictionary entry leaves a null sprite, so the inspector default is
                // restored instead of showing an empty image.
                if (this.popupTitleBG.sprite == null)
                {
                    this.popupTitleBG.sprite = this.defaultPopupTitleBG;
                }
            }

            this.ornamentImage.ChangeBuilding(building);
            this.ornamentImage.Refresh();

            this.classDisplay.ChangeClass(building.BuildingProfile.BuildingMainClass);
            this.classDisplay.Refresh();

            this.noClassDisplay.ChangeBuilding(building);
            this.noClassDisplay.Refresh();

            this.buildingStatDisplay.ChangeLinkedStat(building.BuildingProfile.BuildingMainCarac);
            this.buildingStatDisplay.Refresh();

            this.primaryStatDisplay.ChangeLinkedStat(building.BuildingProfile.BuildingPrimarySkill);
            this.primaryStatDisplay.Refresh();

            // The condition, production and service displays may be left unassigned, hence the
            // null-conditional calls; the other child displays are dereferenced directly and must
            // be assigned.
            this.conditionGroup?.ChangeBuilding(building);
            this.conditionGroup?.Refresh();

            this.productionGroup?.ChangeBuilding(building);
            this.productionGroup?.Refresh();

            this.buildingPopupTitleServiceDisplay?.ChangeBuilding(building);
            this.buildingPopupTitleServiceDisplay?.Refresh();

            this.buildingClassTooltipDisplay.ChangeBuilding(building);
            this.buildingClassTooltipDisplay.Refresh();

            this.buildingStatTooltipDisplay.ChangeBuilding(building);
            this.buildingStatTooltipDisplay.Refresh();

            this.buildingSkillTooltipDisplay.ChangeBuilding(building);
            this.buildingSkillTooltipDisplay.Refresh();
        }

        protected override void RefreshText()
        {
            // Empty until a building has been given, so this can run before the first Refresh
            // without touching a null building.
            this.titleText.text = this.popupBuilding != null ? Localizer.Get(this.popupBuilding.NameLocaKey) : string.Empty;
        }

        protected override void Awake()
        {
            base.Awake();

            if (this.popupTitleBG != null)
            {
                // Captures the inspector-assigned sprite once, before any Refresh replaces it, to
                // serve as the fallback background.
                this.defaultPopupTitleBG = this.popupTitleBG.sprite;
            }
        }
    }
}
