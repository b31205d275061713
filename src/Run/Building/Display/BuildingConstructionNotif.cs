/*
 * Shows a build dot when at least one buildings timeline has a next building the town can
 * currently pay for. LinkedBuildings holds one slot per timeline, filled from
 * BuildingOwner.GetNextBuilding. RefreshNotification is subscribed to every cost resource of those
 * buildings, so resource changes re-evaluate the dot. OnBuildingUnlocked reruns ChangeBuildings to
 * move each slot to its new next building. As a minimalistic tooltip client, it lists each payable
 * building by name.
 */
using System;
using System.Collections.Generic;

using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Town;

using TPLib;
using TPLib.Localization;

using UnityEngine;
using IconString = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.IconString;

namespace Kingdom.Run.Building.Display
{
    public class BuildingConstructionNotif : NotificationDisplay, ITooltipMinimalisticClient
    {
        [SerializeField] private GameObject buildDot;

        /// <summary>
        /// Result of the last evaluation; it decides whether the dot shows and also gates the
        /// tooltip.
        /// </summary>
        private bool isNextBuildingPayable;

        public Building[] LinkedBuildings { get; private set; }

        public event Action OnRefreshTooltip = () => { };

        protected override void RefreshNotification()
        {
            // ORs across all slots, and an empty slot counts as not payable. For example, slots
            // holding [payable, null, unpayable] give true.
            bool newState = false;
            for (var i = 0; i < LinkedBuildings.Length; i++)
            {
                newState |= LinkedBuildings[i] != null && LinkedBuildings[i].IsPayable();
            }

            // Dot toggling and the Punch only happen when the result flips; repeated resource
            // events with the same outcome do nothing.
            if (newState == isNextBuildingPayable)
                return;

            buildDot.SetActive(newState);
            Punch();
            isNextBuildingPayable = newState;
        }

        private void ChangeBuilding(int timelineIndex, Building newBuilding)
        {
            // Keeping the same building keeps its subscriptions, so handlers are not added twice.
            if (newBuilding == LinkedBuildings[timelineIndex])
                return;

            // Handlers move from the old building's cost resources to the new one's, so each slot
            // listens only to the building it currently holds.
            if (LinkedBuildings[timelineIndex] != null && LinkedBuildings[timelineIndex].ResourceCosts != null)
            {
                for (var i = 0; i < LinkedBuildings[timelineIndex].ResourceCosts.Costs.Length; i++)
                {
                    TownManager.Instance.ResourcesOwner.GetResourceById(LinkedBuildings[timelineIndex].ResourceCosts.Costs[i].Resource.Id).OnResourceChanged -= RefreshNotification;
                }
            }

            if (newBuilding != null && newBuilding.ResourceCosts != null)
            {
                for (var i = 0; i < newBuilding.ResourceCosts.Costs.Length; i++)
                {
                    TownManager.Instance.ResourcesOwner.GetResourceById(newBuilding.ResourceCosts.Costs[i].Resource.Id).OnResourceChanged += RefreshNotification;
                }
            }

			LinkedBuildings[timelineIndex] = newBuilding;
        }

        private void ChangeBuildings()
        {
			for (var i = 0; i < LinkedBuildings.Length; i++)
			{
				// The loop index is used as the timeline index; Start sizes the array to the
				// number of timelines.
				Building building = TownManager.Instance.BuildingOwner.GetNextBuilding(i);
				ChangeBuilding(i, building);
			}

            // Evaluated once, after every slot is updated, so the OR sees the full set.
            RefreshNotification();
        }

        private void OnDestroy()
        {
            if (TownManager.Exist())
            {
                TownManager.Instance.BuildingOwner.OnBuildingUnlocked -= UseNextBuilding;
                // Passing null unsubscribes each slot; the null array check covers destruction
                // before Start ran.
                for (var i = 0; LinkedBuildings != null && i < LinkedBuildings.Length; i++)
                    ChangeBuilding(i, null);
            }
        }

        void Start()
        {
            buildDot.SetActive(false);
            // The dot starts hidden and the flag false, so the RefreshNotification inside
            // ChangeBuildings shows and punches the dot only if something is already payable.
            isNextBuildingPayable = false;

			LinkedBuildings = new Building[TownManager.Instance.BuildingOwner.BuildingsTimelines.Length];
            ChangeBuildings();
            
            TownManager.Instance.BuildingOwner.OnBuildingUnlocked += UseNextBuilding;

            // The TooltipDisplayer inherited from NotificationDisplay may be left unassigned, in
            // which case no tooltip is set up.
            if (TooltipDisplayer != null)
                TooltipDisplayer.SetTooltipClient(this, true);
        }
        private void UseNextBuilding()
        {
            ChangeBuildings();
        }

        public bool CanDisplayTooltip()
        {
            return isNextBuildingPayable;
        }

        public IconString[] GetTooltipLines()
        {
            List<IconString> iconStrings = new List<IconString>();

            // Each payable slot adds one line with the building's localized name in bold,
            // formatted into the sentence key, and no icon.
            if (isNextBuildingPayable)
            {
                for (int i = 0; i < LinkedBuildings.Length; i++)
                {
                    if (LinkedBuildings[i] == null)
                        continue;

                    if (LinkedBuildings[i].IsPayable())
                    {
                        iconStrings.Add(new IconString(null, null) { Text = Localizer.Format("NotificationTooltip_Sentence_BuildingAvailable", string.Format("<b>{0}</b>", Localizer.Get(LinkedBuildings[i].NameLocaKey))), Icon = null });
                    }
                }
            }

            return iconStrings.ToArray();
        }
    }
}
