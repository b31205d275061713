/*
 * Button handlers for the town HUD. Most open and refresh a UILinker popup, while the houses
 * button loads the road view. Awake subscribes the inherited Display to the town-loaded event, and
 * OnDestroy removes that subscription.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Building;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.SocialRelation;
using UnityEngine;

namespace Kingdom.Run.Town
{
    public class TownHUD : HUD
    {
        public void OnAtticButtonClick()
        {
            UILinker.Instance.AtticPopup.Open();
            UILinker.Instance.AtticPopup.Refresh();
        }

        /// <summary>
        /// Asks for the next building at the popup's current timeline index. If none is returned,
        /// it falls back to the parameterless GetNextBuilding before refreshing and opening the
        /// popup.
        /// </summary>
        public void OnBuildButtonClick()
        {
            Building.Building building = TownManager.Instance.BuildingOwner.GetNextBuilding(
                UILinker.Instance.ConstructionPopup.CurrentTimelineIndex);
            UILinker.Instance.ConstructionPopup.ChangeBuilding(building
                ? building
                : TownManager.Instance.BuildingOwner.GetNextBuilding());
            UILinker.Instance.ConstructionPopup.Refresh();
            UILinker.Instance.ConstructionPopup.Open();
        }

        public void OnCoupleButtonClick()
        {
            UILinker.Instance.DatingPopup.Open();
            UILinker.Instance.DatingPopup.Refresh();
        }

        public void OnHousesButtonClick()
        {
            SceneLoader.Instance.LoadRoadView();
        }


        public void OnNeighbourhoodButtonClick()
        {
            UILinker.Instance.NeighbourhoodPopup.Open();
            UILinker.Instance.NeighbourhoodPopup.Refresh();
        }

        public void OnPrestigeButtonClick()
        {
            UILinker.Instance.ObjectivePopup.Open();
            UILinker.Instance.ObjectivePopup.Refresh();
        }

        protected override void Awake()
        {
            base.Awake();
            SceneLoader.Instance.OnTownLoaded += Display;
        }

        /// <summary>
        /// The Exist check skips unsubscribing once the scene loader is already gone.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (SceneLoader.Exist())
                SceneLoader.Instance.OnTownLoaded -= Display;
        }
    }
}
