/*
 * Shows the first popup page for a noble building: its worker and attendee slots, gauge, condition
 * and effect groups, start button, attendee background and ambiance display. ChangeBuilding has to
 * run before Refresh does anything. It moves the event subscriptions from the previous building to
 * the new one and binds each slot display, so later building events call Refresh by themselves.
 * Refresh reads the linked building and pushes its state into the child displays. Resources
 * produced by workers of the linked building are raised again through OnResourceChanged.
 */
using Kingdom.Run.Building.BuildingPopup.EffectDataDisplay;
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using Kingdom.Run.Town;
using System;
using Sirenix.Utilities;
using Kingdom.Run.Villager;
using TPLib;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class BuildingPopupNoblePage1 : MonoBehaviour, IChangeResourceDisplay
    {
        [SerializeField]
        private BuildingPopupNobleWorkerSlot[] workerSlots;
        [SerializeField]
        private BuildingPopupAttendeeSlot[] attendeeSlots;

        [SerializeField]
        private Image attendeesActiveBg;
        [SerializeField]
        private Image attendeesInactiveBg;
        [SerializeField]
        private TextMeshProUGUI attendeesTitle;

        [SerializeField]
        private DataColor attendeesInactiveTitleColor;

        [SerializeField]
        private BuildingPopupNobleGauge nobleGauge;

        [SerializeField]
        private ConditionEffectDataDisplayGroup conditionsGroup;
        [SerializeField]
        private ProductionEffectDataDisplayGroup effectsGroup;

        [SerializeField]
        private NobleStartProdButton startProductionButton;

        /// <summary>
        /// Null until ChangeBuilding receives a building, and set back to null by OnDestroy; while
        /// it is null, Refresh and OnStartProductionClick return at once.
        /// </summary>
        public NobleBuilding LinkedBuilding { get; private set; }

        /// <summary>
        /// Starts with an empty handler, so TriggerResourceChangedEvent can invoke it without a
        /// null check even when nothing has subscribed.
        /// </summary>
        public event Action<ResourceAmount[]> OnResourceChanged = (ResourceAmount[] a) => { };

        /// <summary>
        /// Captured from the title's own color in Awake, so the color set in the inspector becomes
        /// the active color and only the inactive one comes from attendeesInactiveTitleColor.
        /// </summary>
        private Color attendeesTitleActiveColor;

        private bool showActiveBg = false;

        [SerializeField]
        private BuildingAmbianceDisplay buildingAmbianceDisplay;

        public void ChangeBuilding(NobleBuilding newBuilding)
        {
            // Linking the same building again changes nothing, so slot bindings and subscriptions
            // stay as they are.
            if (LinkedBuilding == newBuilding)
                return;

            // The gauge is switched even when newBuilding is null, which is how unlinking reaches
            // it.
            nobleGauge.ChangeBuilding(newBuilding);

            // Unsubscribe from the old building before switching; otherwise its events would keep
            // calling Refresh on this page while another building is shown.
            if (LinkedBuilding != null)
            {
                LinkedBuilding.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged -= Refresh;
                LinkedBuilding.BuildingUpgrades.Need.OnReduceNeedChanged -= Refresh;

                LinkedBuilding.OnOneWorkerSlotChanged -= Refresh;
                LinkedBuilding.OnOneAttendeeSlotChanged -= Refresh;

                LinkedBuilding.OnProductionStarted -= Refresh;
                LinkedBuilding.OnProductionStopped -= Refresh;
                LinkedBuilding.OnGaugeCompleted -= Refresh;

                // Uses the same check as the subscription below, because a building without
                // production effects or without a produce effect has no event to unsubscribe from.
                if (LinkedBuilding.BuildingEffects.HasProdEffects && LinkedBuilding.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect != null)
                {
                    LinkedBuilding.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.OnWorkerResourcesProduced -=
                        TriggerResourceChangedEvent;
                }
            }

            if (newBuilding != null)
            {
                // One display per building slot, with the rest hidden: for example, 4 displays and
                // a building with 2 slots bind displays 0 and 1 and hide 2 and 3. Building slots
                // beyond the number of displays are not shown.
                for (int i = 0; i < workerSlots.Length; i++)
                {
                    workerSlots[i].gameObject.SetActive(i < newBuilding.BuildingSlots.Length);

                    if (i < newBuilding.BuildingSlots.Length)
                        workerSlots[i].ChangeVillagerSlot(newBuilding.BuildingSlots[i]);
                }

                // Attendee slots follow the same pattern as the worker slots above.
                for (int i = 0; i < attendeeSlots.Length; i++)
                {
                    attendeeSlots[i].gameObject.SetActive(i < newBuilding.AttendeeSlots.Length);

                    if (i < newBuilding.AttendeeSlots.Length)
                        attendeeSlots[i].ChangeVillagerSlot(newBuilding.AttendeeSlots[i]);
                }

                newBuilding.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged += Refresh;
                newBuilding.BuildingUpgrades.Need.OnReduceNeedChanged += Refresh;

                newBuilding.OnOneWorkerSlotChanged += Refresh;
                newBuilding.OnOneAttendeeSlotChanged += Refresh;

                newBuilding.OnProductionStarted += Refresh;
                newBuilding.OnProductionStopped += Refresh;
                newBuilding.OnGaugeCompleted += Refresh;

                if (newBuilding.BuildingEffects.HasProdEffects 
                    && newBuilding.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect != null)
                {
                    newBuilding.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.OnWorkerResourcesProduced += 
                        TriggerResourceChangedEvent;
                }
            }

            // Assigned only after the unsubscribe branch, which relies on LinkedBuilding still
            // holding the previous building.
            LinkedBuilding = newBuilding;

            // The button also receives null when the page is unlinked.
            startProductionButton.ChangeBuilding(LinkedBuilding);
        }

        public void OnStartProductionClick()
        {
            if (LinkedBuilding == null)
                return;

            // The attempt and the result message returned by TryStartProduction both go to the
            // building log; the result is not used in any other way.
            TownManager.Instance.BuildingOwner.Log("Trying to start the production of " 
                + LinkedBuilding.Id + " through the BuildingPopup button.");

            LinkedBuilding.TryStartProduction(out string resultMessage);
            TownManager.Instance.BuildingOwner.Log(resultMessage);
        }

        public void Hide()
        {
            workerSlots.ForEach(slot => slot.Hide());
            attendeeSlots.ForEach(slot => slot.Hide());
        }

        public void Show()
        {
            workerSlots.ForEach(slot => slot.Show());
            attendeeSlots.ForEach(slot => slot.Show());
        }

        public void Refresh()
        {
            if (LinkedBuilding == null)
                return;

            workerSlots.ForEach(slot => slot.Refresh());
            attendeeSlots.ForEach(slot => slot.Refresh());

            nobleGauge.RefreshGaugeTime();

            // Both groups are rebound to the building's used worker slot before they refresh, so
            // they show that slot's conditions and effects; either group may be left unassigned.
            conditionsGroup?.ChangeBuildingSlot(LinkedBuilding.UsedWorkerSlot);
            effectsGroup?.ChangeBuildingSlot(LinkedBuilding.UsedWorkerSlot);
            conditionsGroup?.Refresh();
            effectsGroup?.Refresh();

            startProductionButton.Refresh();

            // The attendees panel looks active when at least one attendee is present; with zero
            // attendees the inactive background is enabled and the inactive title color is used.
            showActiveBg = LinkedBuilding.GetAttendees().Count > 0;
            attendeesActiveBg.enabled = showActiveBg;
            attendeesInactiveBg.enabled = !showActiveBg;
            attendeesTitle.color = showActiveBg ? attendeesTitleActiveColor : attendeesInactiveTitleColor._Color;

            // The ambiance display is hidden for buildings that have no ambiance.
            if (LinkedBuilding.BuildingAmbiance != null)
            {
                buildingAmbianceDisplay.gameObject.SetActive(true);
                buildingAmbianceDisplay.ChangeBuilding(LinkedBuilding);
                buildingAmbianceDisplay.Refresh();
            }
            else
            {
                buildingAmbianceDisplay.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The worker argument is dropped; listeners receive only the produced amounts.
        /// </summary>
        protected void TriggerResourceChangedEvent(Villager.Villager worker, ResourceAmount[] resourceAmounts)
        {
            OnResourceChanged(resourceAmounts);
        }

        private void Awake()
        {
            attendeesTitleActiveColor = attendeesTitle.color;
        }

        private void OnDestroy()
        {
            // Unlinking through ChangeBuilding(null) removes this page's handlers from the
            // building's events, so the destroyed page is not called back.
            if (LinkedBuilding != null)
            {
                ChangeBuilding(null);
            }
        }
    }
}
