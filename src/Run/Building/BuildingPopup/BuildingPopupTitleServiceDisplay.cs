/*
 * Shows how much a building's worker slots currently add to or take from the service its
 * production targets. The display is a signed number, a positive or negative service sprite and
 * the service's localized name. ChangeBuilding removes the handlers from the previous building and
 * its service, then adds the same handlers to the new one. As a result, the text is recomputed
 * when the service value changes, a slot's villager changes, a slot gauge completes or production
 * conditions change. RefreshText looks the service up by id in the town's services each time
 * rather than keeping a reference.
 */
using Kingdom.Application.Localisation;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Service;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using TMPro;
using TPLib;
using UnityEngine;
using TPLib.Localization;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class BuildingPopupTitleServiceDisplay : DynamicLocalizedMonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI serviceValueText = null;

        #region Public Properties

        public Building LinkedBuilding { get; private set; } = null;

        #endregion Public Properties

        #region Public Methods

        public void ChangeBuilding(Building newBuilding)
        {
            if (newBuilding == this.LinkedBuilding)
            {
                return;
            }

            // Unsubscribing mirrors the subscription below step by step, looking the service up
            // again by the same id, so the handlers added for the old building are removed from
            // the same objects.
            if (this.LinkedBuilding != null)
            {
                ICanAffectService linkedBuildingServiceModification = this.LinkedBuilding?.BuildingEffects?.ProductionsEffects?.ServiceModification?.ServiceEffect;

                if (linkedBuildingServiceModification != null)
                {
                    Service.Service modifiedService = TPSingleton<TownManager>.Instance.ServicesOwner.GetServiceById(linkedBuildingServiceModification.GetTargetedServices()[0].Id);

                    if (modifiedService != null)
                    {
                        modifiedService.OnValueChanged -= Refresh;
                    }
                }

                foreach (var buildingSlot in this.LinkedBuilding.BuildingSlots)
                {
                    buildingSlot.OnVillagerChanged -= RefreshOnVillagerChanged;
                    buildingSlot.OnGaugeCompleted -= Refresh;

                    // Condition handlers are only attached when the slot's building effects have
                    // conditions, matching the check used when subscribing.
                    if (buildingSlot.Building.BuildingEffects.HasConditions)
                    {
                        buildingSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged -= this.Refresh;
                    }
                }
            }

            // The new building is stored before subscribing, and no refresh happens here, so the
            // caller is expected to call Refresh afterwards.
            this.LinkedBuilding = newBuilding;

            if (this.LinkedBuilding != null)
            {
                ICanAffectService linkedBuildingServiceModification = this.LinkedBuilding?.BuildingEffects?.ProductionsEffects?.ServiceModification?.ServiceEffect;

                if (linkedBuildingServiceModification != null)
                {
                    Service.Service modifiedService = TPSingleton<TownManager>.Instance.ServicesOwner.GetServiceById(linkedBuildingServiceModification.GetTargetedServices()[0].Id);

                    if (modifiedService != null)
                    {
                        modifiedService.OnValueChanged += Refresh;
                    }
                }

                foreach (var buildingSlot in this.LinkedBuilding.BuildingSlots)
                {
                    buildingSlot.OnVillagerChanged += RefreshOnVillagerChanged;
                    buildingSlot.OnGaugeCompleted += Refresh;

                    if (buildingSlot.Building.BuildingEffects.HasConditions)
                    {
                        buildingSlot.Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged += this.Refresh;
                    }
                }
            }
        }

        public void Refresh()
        {
            this.RefreshText();
        }

        /// <summary>
        /// Adapts the slot's villager-changed event to a plain refresh; the villager argument is
        /// ignored.
        /// </summary>
        public void RefreshOnVillagerChanged(Villager.Villager villager)
        {
            this.Refresh();
        }

        #endregion Public Methods

        protected override void RefreshText()
        {
            ICanAffectService linkedBuildingServiceModification = this.LinkedBuilding?.BuildingEffects?.ProductionsEffects?.ServiceModification?.ServiceEffect;

            // With no service effect, or no matching service in the town, the text is left as it
            // was.
            if (linkedBuildingServiceModification == null)
            {
                return;
            }

            Service.Service modifiedService = TPSingleton<TownManager>.Instance.ServicesOwner.GetServiceById(linkedBuildingServiceModification.GetTargetedServices()[0].Id);

            if (modifiedService == null)
            {
                return;
            }

            float currentValue = 0;
            for (int i = 0; i < LinkedBuilding.BuildingSlots.Length; i++)
            {
                // Locked slots contribute nothing, so they are skipped before the cast.
                if (LinkedBuilding.BuildingSlots[i].IsLocked)
                {
                    continue;
                }
                WorkerSlot workerSlot = LinkedBuilding.BuildingSlots[i] as WorkerSlot;
                // Amounts are stored per source and sub-source. The source key is the building's
                // name key and the sub-source key is the slot's unique-id suffix as a string, so
                // each unlocked worker slot adds its own share.
                if (workerSlot != null && modifiedService.HasSource(workerSlot.Building.NameLocaKey))
                {
                    if (modifiedService.HasSubSource(workerSlot.Building.NameLocaKey, workerSlot.UniqueId.Suffix.ToString()))
                    {
                        currentValue += modifiedService.GetSubSourceAmount(workerSlot.Building.NameLocaKey, workerSlot.UniqueId.Suffix.ToString());
                    }
                }
            }

            // Sign and magnitude are written separately. For slot amounts 2 and -5 the sum is -3,
            // shown as "-3" with the sprite named by the service id plus " Negative". A sum of 0
            // counts as positive and shows "+0".
            serviceValueText.text = $"<style=\"OutlinedNumber\">{(currentValue >= 0 ? "+" : "-")}{Mathf.Abs(currentValue)}</style> " +
                                    $"<sprite name=\"{modifiedService.Id + " " + (currentValue >= 0 ? "Positive" : "Negative")}\">  " +
                                    $"{Localizer.Get(linkedBuildingServiceModification.TargetedServiceKey)}";
        }
    }
}
