/*
 * Tooltip that lists the villager's main characteristic and primary skill for a building.
 * SetContent only stores the pair, and CanBeDisplayed requires both parts of it. RefreshContent
 * writes the title from the building's localized name and binds each StatDisplay to the villager's
 * matching stat before refreshing it.
 */
using UnityEngine;
using TPLib;
using TPLib.UI;
using TPLib.Log;
using TMPro;
using Kingdom.Run.Stat.Display;
using Kingdom.Run.Building;
using TPLib.Localization;
using UnityEngine.Serialization;

namespace Kingdom.Run.Villager.Work
{
    public class WorkAbilityTooltip : TooltipBase
    {
        [SerializeField]
        private TextMeshProUGUI titleText;

        [SerializeField]
        private StatDisplay mainCaracDisplay;
        [SerializeField]
        private StatDisplay primarySkillDisplay;

        private Kingdom.Run.Building.Building building;
        private Villager villager;

        /// <summary>
        /// Null when the follow element is not a DirectedFollowElement.
        /// </summary>
        public DirectedFollowElement DirectedFollowElement => this.FollowElement as DirectedFollowElement;

        public void SetContent(Kingdom.Run.Building.Building newBuilding, Villager newVillager)
        {
            this.building = newBuilding;
            this.villager = newVillager;
        }
        
        protected override bool CanBeDisplayed()
        {
            return this.building != null && this.villager != null;
        }

        protected override void RefreshContent()
        {
            this.titleText.text = Localizer.Format("WorkAbilityTooltip_Title", Localizer.Get(this.building.NameLocaKey));

            // A profile without this stat leaves its display bound to whatever stat it showed
            // before.
            if (this.building.BuildingProfile.BuildingMainCarac != null)
            {
                this.mainCaracDisplay.ChangeLinkedStat(this.villager.StatsOwner.GetStatById(this.building.BuildingProfile.BuildingMainCarac.Id));
                this.mainCaracDisplay.Refresh();
            }

            if (this.building.BuildingProfile.BuildingPrimarySkill != null)
            {
                this.primarySkillDisplay.ChangeLinkedStat(this.villager.StatsOwner.GetStatById(this.building.BuildingProfile.BuildingPrimarySkill.Id));
                this.primarySkillDisplay.Refresh();
            }
        }
    }
}
