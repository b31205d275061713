/*
 * Drives the building detail popup. ChangeBuilding links a building and updates the upgrade
 * displays, the builder ticket area, the villager ordering and the tutorial button, and it records
 * the building's position in the town's building collection. Open and Close show or hide both
 * pages and add or remove the previous/next input handlers. Those handlers step through the
 * collection to the next built, non-castle building and refresh the popup. Refresh pushes the
 * linked building into the title, the pages, the upgrade group and the resources bar. Start stores
 * the upgrades panel height that DisplayBuilderTickets later restores, so Start must run before
 * that method first runs.
 */
using System;
using System.Linq;
using FMODUnity;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

using Kingdom.Application.Generic;
using Kingdom.Application.Input;
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Tutorial;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.FilterBar.Order;
using Kingdom.Run.Town;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class BuildingPopup : Kingdom.Application.Generic.Popup.Popup
    {
        #region Properties
        public Building LinkedBuilding { get; private set; }
        /// <summary>
        /// Reads LinkedBuilding, so a building must be linked before this is used. DisplayPage1
        /// uses it to show or hide the pages handler.
        /// </summary>
        public bool HasMentoring => LinkedBuilding.HasMentoring;

        public BuildingPopupPage2 Page2 => page2;
        public BuildingPopupPagesHandler PagesHandler => pagesHandler;
        #endregion

        #region Events
        /// <summary>
        /// Raised only when SelectNextBuilding or SelectPreviousBuilding switches buildings, not
        /// when ChangeBuilding is called directly.
        /// </summary>
        public event Action OnBuildingSwitched = delegate { };
        #endregion

        #region Serialized Fields
        [SerializeField]
        BuildingPopupTitle popupTitle;
        [SerializeField]
        BuildingPopupTitleParent popupTitleParent;
        [SerializeField]
        Transform popupBGParent;
        [SerializeField]
        Transform popupFGParent;
        [SerializeField]
        BuildingAnimationsDictionary buildingAnimationsDictionary;
        [SerializeField]
        BuildingPopupPagesHandler pagesHandler;
        [SerializeField]
        BuildingPopupPage1Parent page1Parent;
        [SerializeField]
        BuildingPopupPage2 page2;
        [SerializeField]
        TutorialBuildingPopupInfoButton tutorialInfoButton;
        [SerializeField]
        Canvas builderCanvas;
        [SerializeField]
        Kingdom.Run.Building.Display.BuildingUpgradeDisplaysGroup upgradeDisplaysGroup;
        [SerializeField]
        RectTransform upgradesRectTransform;
        /// <summary>
        /// Height given to the upgrades panel while the builder canvas is hidden. With the builder
        /// shown, the height captured in Start is used instead.
        /// </summary>
        [SerializeField]
        float upgradesRectHeightWithoutBuilder = 1834f;
        [SerializeField]
        ResourcesMultipleBarsDisplay resourcesBarsDisplay;
        [SerializeField]
        private BuildingPopupRelatedResources relatedResources;
		[SerializeField]
		private TPLib.Localization.Fonts.SimpleFontLocalizedParent simpleFontLocalizedParent;
		#endregion

		#region Fields
		Image popupBuildingFG;
        float upgradesRectHeightInit;
        /// <summary>
        /// Position of LinkedBuilding in the enumeration order of the town's building values, or -1
        /// when no building is linked. ElementAt in the selection methods walks the same order.
        /// </summary>
        int currentBuildingIndex;
        RectTransform rectTransform;
        #endregion

        #region Private properties
        /// <summary>
        /// A separate instance made in Start from the serialized dictionary, with the popup's own
        /// background and foreground parents assigned to it.
        /// </summary>
        BuildingAnimationsDictionary BuildingAnimationsDictionary { get; set; }
        #endregion

        #region Methods
        public void ApplyOrdering()
        {
            // With no ordering set, the filter bar is left as it is.
            if (PopupOrdering != null)
                TPSingleton<UILinker>.Instance.VillagerFilterBar.ApplyOrdering(PopupOrdering);
        }

        public override bool CanOpenPopup()
        {
            // Opening is refused while the construction, event, victory or dating popup is open,
            // on top of the base rules.
            return base.CanOpenPopup() &&
                   TPSingleton<UILinker>.Instance.ConstructionPopup.CurrentOpened == false &&
                   TPSingleton<UILinker>.Instance.EventPopup.CurrentOpened == false &&
                   TPSingleton<UILinker>.Instance.VictoryPopup.CurrentOpened == false &&
                   TPSingleton<UILinker>.Instance.DatingPopup.CurrentOpened == false;
        }

        public void ChangeBuilding(Building newBuilding)
        {
            // Relinking the same building, null included, does nothing, so repeated calls don't
            // clear the builder's tickets.
            if (newBuilding == LinkedBuilding)
                return;

            // Change display
            if (newBuilding != null)
            {
                upgradeDisplaysGroup.ChangeUpgrades(newBuilding.BuildingUpgrades);
                // The builder's assigned tickets are cleared only when the builder exists, before
                // the ticket area is shown for the new building.
                if (TPSingleton<TownManager>.Instance.BuildingOwner.Builder.IsBuilt)
                {
                    TPSingleton<TownManager>.Instance.BuildingOwner.Builder.ResetAssignedTickets();
                }
                DisplayBuilderTickets(newBuilding);
            }

            // Change ordering
            ChangeOrderingBuilding(newBuilding);

            // Runs after ChangeOrderingBuilding, so the filter bar sorts for the new building.
            ApplyOrdering();

            // Change tutorial popup info button
            tutorialInfoButton.ChangeBuilding(newBuilding);

            //change building information
            LinkedBuilding = newBuilding;
            if (LinkedBuilding != null)
            {
                // Index into a fresh list of the dictionary's values. This is the same order that
                // ElementAt uses when stepping with next/previous.
                currentBuildingIndex = TPSingleton<TownManager>.Instance.BuildingOwner.Buildings.Values.ToList().IndexOf(LinkedBuilding);
            }
            else
            {
                currentBuildingIndex = -1;
            }
        }

        public override void Close()
        {
            // if we can't close
            if (!CanClosePopup())
                return;
            // Detaches the ordering from the building before closing, so it no longer sorts for
            // this building.
            ChangeOrderingBuilding(null);

            base.Close();

            page1Parent.Hide();
            page2.Hide();


            // Removes the shortcuts that Open added.
            TPSingleton<InputActionManager>.Instance.OnSelectPreviousPerformed -= SelectPreviousBuilding;
            TPSingleton<InputActionManager>.Instance.OnSelectNextPerformed -= SelectNextBuilding;
        }

        public override void Open()
        {
            // if we can't open
            if (!CanOpenPopup())
                return;
            // Relinks the ordering to the current building before the base popup opens.
            ChangeOrderingBuilding(LinkedBuilding);
            base.Open();

            page1Parent.Show();
            page2.Show();


            TPSingleton<InputActionManager>.Instance.OnSelectPreviousPerformed += SelectPreviousBuilding;
            TPSingleton<InputActionManager>.Instance.OnSelectNextPerformed += SelectNextBuilding;

            // Each opening re-lays out the builder area and resets to page 1. DisplayPage1 reads
            // HasMentoring, so a building is expected to be linked through ChangeBuilding first.
            DisplayBuilderTickets(LinkedBuilding);
            DisplayPage1();

            simpleFontLocalizedParent?.RefreshChildren();
        }

        public override void Refresh()
        {

            if (LinkedBuilding == null)
                return;

            // change title
            popupTitleParent.Refresh(LinkedBuilding);

            // show Background
            BuildingAnimationsDictionary.FindBackground(LinkedBuilding.Id);

            // show Foreground
            BuildingAnimationsDictionary.FindForeground(LinkedBuilding.Id);

            // refresh pages
            page1Parent.Refresh(LinkedBuilding);
            page2.Refresh(LinkedBuilding);

            upgradeDisplaysGroup.Refresh();

            RefreshResourcesBar();
        }
        protected override void Start()
        {
            base.Start();

            // Keeps the panel height set in the layout, which DisplayBuilderTickets uses whenever
            // the builder is shown.
            upgradesRectHeightInit = upgradesRectTransform.sizeDelta.y;

            // set animation dictionary
            BuildingAnimationsDictionary = buildingAnimationsDictionary.CreateInstance();
            BuildingAnimationsDictionary.Copy(buildingAnimationsDictionary);
            BuildingAnimationsDictionary.ParentBg = popupBGParent;
            BuildingAnimationsDictionary.ParentFg = popupFGParent;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // close shortcut
            if (TPSingleton<InputActionManager>.Exist() && IsOpened)
            {
                TPSingleton<InputActionManager>.Instance.OnSelectPreviousPerformed -= SelectPreviousBuilding;
                TPSingleton<InputActionManager>.Instance.OnSelectNextPerformed -= SelectNextBuilding;
            }
        }

        void DisplayPage1()
        {
            pagesHandler.ChangePage(0, false);
            // Always returns to the first page. The page switcher stays active only for buildings
            // with mentoring.
            pagesHandler.gameObject.SetActive(HasMentoring);
        }

        bool TrySelectBuilding(Building newBuilding)
        {
            // Only built buildings that are not the castle qualify. A rejected building leaves the
            // popup unchanged and returns false, so the caller tries the next index.
            if (newBuilding.IsBuilt && !(newBuilding is Castle.Castle))
            {
                ChangeBuilding(newBuilding);
                DisplayPage1();
                Refresh();
                return true;
            }
            return false;
        }

        void ChangeOrderingBuilding(Building building)
        {
            if (PopupOrdering != null)
            {
                // Only a WorkAbilityOrdering carries a building. Other orderings are left
                // untouched.
                if (PopupOrdering is WorkAbilityOrdering a)
                    a.Building = building;
            }
        }
        void DisplayBuilderTickets(Building building)
        {
            // The builder area shows only for a linked, non-illegal building while the town's
            // builder is built. Otherwise the upgrades panel takes the taller fixed height.
            var hasBuilder = building != null && TPSingleton<TownManager>.Instance.BuildingOwner.Builder.IsBuilt && !(building is IllegalBuilding);
            builderCanvas.enabled = hasBuilder;

            upgradesRectTransform.sizeDelta = new Vector2(upgradesRectTransform.sizeDelta.x,  hasBuilder ? upgradesRectHeightInit : upgradesRectHeightWithoutBuilder);
        }

        void SelectNextBuilding()
        {
            if (!CurrentOpened)
                return;

            // Wraps at the end. With 5 buildings and the current one at index 4, the first
            // candidate is 5, which becomes 0. From index -1 the search starts at 0.
            var indexToSelect = currentBuildingIndex + 1;
            for (int i = 0; i < TPSingleton<TownManager>.Instance.BuildingOwner.Buildings.Count; i++)
            {
                if (indexToSelect == TPSingleton<TownManager>.Instance.BuildingOwner.Buildings.Count)
                    indexToSelect = 0;
                // At most Count candidates are tried, and the current building comes last. If no
                // other building qualifies, it is selected again. If nothing qualifies at all,
                // nothing changes.
                if (TrySelectBuilding(TPSingleton<TownManager>.Instance.BuildingOwner.Buildings.ElementAt(indexToSelect).Value))
                {
                    //to update the tooltip
                    OnBuildingSwitched();
                    return;
                }
                indexToSelect++;
            }
        }

        void SelectPreviousBuilding()
        {
            if (!CurrentOpened)
                return;

            // Wraps at the start. From index 0, or from -1 when nothing is linked, the first
            // candidate becomes Count - 1.
            var indexToSelect = currentBuildingIndex - 1;
            for (int i = 0; i < TPSingleton<TownManager>.Instance.BuildingOwner.Buildings.Count; i++)
            {
                if (indexToSelect < 0)
                    indexToSelect = TPSingleton<TownManager>.Instance.BuildingOwner.Buildings.Count - 1;
                if (TrySelectBuilding(TPSingleton<TownManager>.Instance.BuildingOwner.Buildings.ElementAt(indexToSelect).Value))
                {
                    // to update the tooltip
                    OnBuildingSwitched();
                    return;
                }
                indexToSelect--;
            }
        }

        void RefreshResourcesBar()
		{
            if (LinkedBuilding == null) return;

            // The related-resources helper works out which resources belong to the linked
            // building, and the bars then display that list.
            relatedResources.ChangeBuilding(LinkedBuilding);
            resourcesBarsDisplay.ChangeLinkedResources(relatedResources.GetRelatedResources());
        }

        #endregion
    }
}
