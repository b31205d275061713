/*
 * Gathers inspector references to the in-run popups, a default event-choice tooltip, the dragged
 * villager portrait, the notifications linker, the town journal HUD and the villager filter bar,
 * and exposes each one read-only. It also keeps a static flag, IsWarningDisplayHidden, that only
 * the dev console command below can flip. Each flip raises OnIsWarningDisplayHiddenChanged so
 * listeners can read the new value. The flag is static, so it is shared by all code whether or not
 * this component has been set up.
 */
using Kingdom.Run.Attic.AtticPopup;
using Kingdom.Run.Building.BuildingPopup;
using Kingdom.Run.Building.Castle.CastlePopup;
using Kingdom.Run.Building.Construction.ConstructionPopup;
using Kingdom.Run.Couple.DatingPopup;
using Kingdom.Run.GameOver;
using Kingdom.Run.House.HousePopup;
using Kingdom.Run.House.MovingIn.Popup;
using Kingdom.Run.Neighbourhood.NeighbourhoodPopup;
using Kingdom.Run.Notification;
using Kingdom.Run.Objective.ObjectivePopup;
using Kingdom.Run.Town.TownJournal.TownJournalHUD;
using Kingdom.Run.Tutorial.TutorialPopup;
using Kingdom.Run.TownEvent.EventPopup;
using Kingdom.Run.TownEvent.EventTooltip;
using Kingdom.Run.Villager.FilterBar;
using Kingdom.Run.Villager.Identity.Portrait;
using Kingdom.Run.Villager.VillagerPopup;
using System;
using TPLib;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Application.Generic
{
    public class UILinker : TPSingleton<UILinker>
    {
        /// <summary>
        /// Each field stays null until it is assigned in the inspector. The accessors return the
        /// field as it is, so a missing assignment only shows up where the caller uses it.
        /// </summary>
        [SerializeField] AtticPopup atticPopup = null;
        [SerializeField] BuildingPopup buildingPopup = null;
        [SerializeField] CastlePopup castlePopup = null;
        [SerializeField] ConstructionPopup constructionPopup = null;
        [SerializeField] VillagerPopup villagerPopup = null;
        [SerializeField] HousePopup housePopup = null;
        [SerializeField] DatingPopup datingPopup = null;
        [SerializeField] EventPopup eventPopup = null;
        [SerializeField] NeighbourhoodPopup neighbourhoodPopup = null;
        [SerializeField] ObjectivePopup objectivePopup = null;
        /// <summary>
        /// The field is named restartPopup but holds a VictoryPopup and is exposed through the
        /// VictoryPopup property.
        /// </summary>
        [SerializeField] VictoryPopup restartPopup = null;
        [SerializeField] TutorialPopup tutorialPopup = null;
        [SerializeField] MovingInPopup movingInPopup = null;
        [SerializeField] EventChoiceTooltip defaultEventChoiceTooltip = null;

        [SerializeField] VillagerDraggedPortrait draggedPortrait = null;
        [SerializeField] NotificationsLinker notificationsLinker = null;
        [SerializeField] TownJournalHUD townJournalHUD = null;
        [SerializeField] VillagerFilterBar villagerFilterBar = null;

        public AtticPopup AtticPopup
        {
            get { return atticPopup; }
        }
        public BuildingPopup BuildingPopup
        {
            get { return buildingPopup; }
        }
        public CastlePopup CastlePopup
        {
            get { return castlePopup; }
        }
        public ConstructionPopup ConstructionPopup
        {
            get { return constructionPopup; }
        }
        public DatingPopup DatingPopup
        {
            get { return datingPopup; }
        }
        public EventChoiceTooltip DefaultEventChoiceTooltip
        {
            get { return defaultEventChoiceTooltip; }
        }
        public VillagerDraggedPortrait DraggedPortrait
        {
            get { return draggedPortrait; }
        }
        public EventPopup EventPopup
        {
            get { return eventPopup; }
        }
        public HousePopup HousePopup
        {
            get { return housePopup; }
        }
        public NeighbourhoodPopup NeighbourhoodPopup
        {
            get { return neighbourhoodPopup; }
        }
        public NotificationsLinker NotificationsLinker
        {
            get { return notificationsLinker; }
        }
        public ObjectivePopup ObjectivePopup
        {
            get { return objectivePopup; }
        }
        /// <summary>
        /// Returns restartPopup, the field whose name differs from this property's.
        /// </summary>
        public VictoryPopup VictoryPopup
        {
            get { return restartPopup; }
        }
        public TownJournalHUD TownJournalHUD
        {
            get { return townJournalHUD; }
        }
        public TutorialPopup TutorialPopup
        {
            get { return tutorialPopup; }
        }

        public VillagerFilterBar VillagerFilterBar
        {
            get { return villagerFilterBar; }
        }
        public VillagerPopup VillagerPopup
        {
            get { return villagerPopup; }
        }

        public MovingInPopup MovingInPopup
        {
            get { return movingInPopup; }
        }

        /// <summary>
        /// Starts false and has a private setter, so only DBG_UIWarningShowHide below changes it.
        /// </summary>
        public static bool IsWarningDisplayHidden { get; private set; }
        /// <summary>
        /// Starts with an empty handler, so it can be raised with no subscribers without a null
        /// check.
        /// </summary>
        public static event Action OnIsWarningDisplayHiddenChanged = () => { };

        /// <summary>
        /// Registered as a dev console command named UIWarningShowHide with the UnsafeCheat option.
        /// It flips the flag before notifying, so handlers always see the new value.
        /// </summary>
        [DevConsoleCommand("UIWarningShowHide", DevConsoleCommandOptions.UnsafeCheat)]
        public static void DBG_UIWarningShowHide()
        {
            IsWarningDisplayHidden = !IsWarningDisplayHidden;
            OnIsWarningDisplayHiddenChanged();
        }
    }
}
