/*
 * Runs the construction popup for one selected building, which the code calls the linked building.
 * ChangeBuilding switches the selection, moves the resource-change subscriptions to the new
 * building's costs, collects what the building produces and consumes, points each timeline display
 * at its timeline, and raises OnBuildingChanged. Refresh then redraws the building details, every
 * timeline and the font parents. The buy button and lock icon follow the payable state of the
 * linked building, and RefreshLockOnValueChanged updates them whenever a cost resource changes or
 * the builder's assigned tickets change.
 */
using System;
using System.Collections.Generic;
using Framework;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building.Display;
using Kingdom.Run.Resource;
using Kingdom.Run.Service;
using Kingdom.Run.Stat.Display;
using Kingdom.Run.Town;
using Sirenix.Utilities;
using TPLib;
using TPLib.Localization;
using TPLib.Localization.Fonts;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.Construction.ConstructionPopup
{
    public class ConstructionPopup : Popup
    {
        /// <summary>
        /// A static event, so every listener hears changes from any popup instance. It starts with
        /// an empty handler so it can be raised with no listeners.
        /// </summary>
        public static event Action<Building> OnBuildingChanged = _ => { };

        public Building LinkedBuilding { get; private set; }
        [SerializeField] BuildingOrnamentDisplay buildingOrnament;
        [SerializeField] TMPro.TextMeshProUGUI buildingName;
        [SerializeField] Image buildingImage;
        [SerializeField] DataSpriteDictionary buildingSprites;
        [SerializeField] StatGroupDisplay statGroupDisplay;
        [SerializeField] StatGroupDisplay skillGroupDisplay;
        [SerializeField] TMPro.TextMeshProUGUI buildingDescription;
        [SerializeField] ConstructionResourcesProductionDisplay resourcesProductionDisplay;
        [SerializeField] ConstructionResourcesProductionDisplay resourcesConsumptionDisplay;
        [SerializeField] Canvas builderCanvas;
        [SerializeField] ConstructionCostsPanel constructionCostsPanel;
        [SerializeField] RectTransform layout;
        [SerializeField] Button buyButton;
        [SerializeField] Image lockImage;
        [SerializeField] GameObject buttonText;
        [SerializeField] BuildingTimelineDisplay[] buildingTimelineDisplays;
        [SerializeField] SimpleFontLocalizedParent[] simpleFontLocalizedParents;

        /// <summary>
        /// Index of the timeline that holds the linked building. BuildingTimelineDisplay.Refresh
        /// reads it to decide whether it can skip its rebuild.
        /// </summary>
        public int CurrentTimelineIndex { get; set; }

        public override bool CanOpenPopup()
        {
            // The popup cannot open while the villager, event, victory or dating popup is open.
            return base.CanOpenPopup()
                   && !TPSingleton<UILinker>.Instance.VillagerPopup.CurrentOpened
                   && !TPSingleton<UILinker>.Instance.EventPopup.CurrentOpened
                   && !TPSingleton<UILinker>.Instance.VictoryPopup.CurrentOpened
                   && !TPSingleton<UILinker>.Instance.DatingPopup.CurrentOpened;
        }

        public void ChangeBuilding(Kingdom.Run.Building.Building newBuilding)
        {
            // Reselecting the same building does nothing, but passing null again still runs the
            // clearing steps below.
            if (newBuilding == LinkedBuilding && newBuilding != null)
            {
                return;
            }

            // Runs while LinkedBuilding still holds the old building, so the handlers are removed
            // from the old costs' resources before the new ones are added. Without this, old
            // resources would keep triggering RefreshLock.
            if (LinkedBuilding != null && LinkedBuilding.ResourceCosts != null)
            {
                for (int i = 0; i < LinkedBuilding.ResourceCosts.Costs.Length; i++)
                {
                    TPSingleton<TownManager>.Instance.ResourcesOwner
                        .GetResourceById(LinkedBuilding.ResourceCosts.Costs[i].Resource.Id)
                        .OnResourceChanged -= RefreshLockOnValueChanged;
                }
            }

            if (newBuilding != null && newBuilding.ResourceCosts != null)
            {
                for (int i = 0; i < newBuilding.ResourceCosts.Costs.Length; i++)
                {
                    TPSingleton<TownManager>.Instance.ResourcesOwner
                        .GetResourceById(newBuilding.ResourceCosts.Costs[i].Resource.Id)
                        .OnResourceChanged += RefreshLockOnValueChanged;
                }
            }

            if (newBuilding != null)
            {
                BuildingProductionEffects productions =
                    newBuilding.BuildingEffects?.ProductionsEffects;
                // Gathers the resources produced, the services affected and the traits added into
                // one collection for the production display. Any part the building lacks is left
                // empty.
                ConstructionResourcesProductionDisplay.BuildingProducibleThings producibleTypes =
                    new ConstructionResourcesProductionDisplay.BuildingProducibleThings();

                if (productions?.ResourceProduction != null)
                {
                    ProduceResourceWithStatBonusEffect resourceProductionsEffect = newBuilding.BuildingEffects?
                        .ProductionsEffects?.ResourceProduction?
                        .ProduceEffect;

                    if (resourceProductionsEffect?.ResourcesProduce != null)
                    {
                        foreach (ResourceAmountWithBonus resourceAmountWithBonus in resourceProductionsEffect
                            .ResourcesProduce)
                        {
                            producibleTypes.Resources
                                .Add(resourceAmountWithBonus.BaseResource.Resource);
                        }
                    }
                }

                if (productions?.ServiceModification?.ServiceEffect != null)
                {
                    foreach (Service.Service service in productions.ServiceModification
                                 .ServiceEffect.GetTargetedServices())
                    {
                        producibleTypes.Services.Add(service);
                    }
                }

                if (productions?.TraitAddition?.TraitEffect != null)
                {
                    foreach (BuildingProduction.TraitAndVillagerAmountWithBonus trait in productions.TraitAddition
                                 .TraitEffect.Traits)
                    {
                        producibleTypes.Traits.Add(trait.Trait);
                    }
                }

                resourcesProductionDisplay.ChangeResources(producibleTypes);
            }
            else
            {
                resourcesProductionDisplay.ChangeResources(null);
            }

            if (newBuilding != null)
            {
                // The consumption display gets every resource from the single need conditions and
                // every resource matched by the resource-group conditions. A resource named in
                // both is added twice.
                ConstructionResourcesProductionDisplay.BuildingProducibleThings resourcesNeed =
                    new ConstructionResourcesProductionDisplay.BuildingProducibleThings();
                // ResourceNeed is null-checked, like the
                // MultipleNeedConditions lookup below.
                List<ResourceProductionCondition> resourceNeedConditions = newBuilding.BuildingEffects
                    ?.ProductionsEffects?.ResourceNeed?.NeedConditions;
                if (resourceNeedConditions != null)
                {
                    foreach (ResourceProductionCondition productionCondition in resourceNeedConditions)
                    {
                        resourcesNeed.Resources
                            .Add(productionCondition.ResourceCost.BaseResource.Resource);
                    }
                }

                List<MultipleResourceProductionCondition>multipleNeed = newBuilding.BuildingEffects
                    ?.ProductionsEffects?.ResourceNeed?.MultipleNeedConditions;
                if (multipleNeed?.Count > 0)
                {
                    foreach (MultipleResourceProductionCondition productionCondition in multipleNeed)
                    {
                        foreach (Resource.Resource resource in productionCondition.FilterByResourceGroups)
                        {
                            resourcesNeed.Resources.Add(resource); 
                        }
                    }
                }
                
                resourcesConsumptionDisplay.ChangeResources(resourcesNeed);
            }
            else
            {
                resourcesConsumptionDisplay.ChangeResources(null);
            }

            // Matches displays to timelines by position: display i shows BuildingsTimelines[i], so
            // the array cannot be longer than the timeline list.
            for (int i = 0; i < buildingTimelineDisplays.Length; i++)
            {
                buildingTimelineDisplays[i].ChangeTimeline(TPSingleton<TownManager>.Instance.BuildingOwner
                    .BuildingsTimelines[i]);
            }

            // Keeps the previous index when the selection is cleared.
            if (newBuilding != null)
            {
                CurrentTimelineIndex = TPSingleton<TownManager>.Instance.BuildingOwner
                    .FindBuildingTimelineIndex(newBuilding);
            }

            // Assigned only after all the work above, so OnBuildingChanged listeners see the new
            // building and the finished displays.
            LinkedBuilding = newBuilding;
            OnBuildingChanged(LinkedBuilding);
        }

        public void EnforceSelectedBuilding()
        {
            if (LinkedBuilding != null)
            {
                return;
            }

            int index = TPSingleton<TownManager>.Instance.BuildingOwner.FindBuildingTimelineIndex(LinkedBuilding);
            buildingTimelineDisplays[index].Refresh();
        }

        public void OnBuyButtonClick()
        {
            if (LinkedBuilding == null)
            {
                return;
            }

            // Unlocks the next building in the timeline that holds the linked building, then
            // closes the popup.
            int index = TPSingleton<TownManager>.Instance.BuildingOwner.FindBuildingTimelineIndex(LinkedBuilding);
            TPSingleton<TownManager>.Instance.BuildingOwner.UnlockNextBuilding(index, false);
            Close();
        }

        public override void Refresh()
        {
            // Redraws the building details first, then the timeline displays, which compare
            // against LinkedBuilding and CurrentTimelineIndex.
            RefreshBuildingInfo();

            for (int i = 0; i < buildingTimelineDisplays.Length; i++)
            {
                buildingTimelineDisplays[i].Refresh();
            }


            System.Action<SimpleFontLocalizedParent> refresh = x => x?.RefreshChildren();

            simpleFontLocalizedParents.ForEach(refresh);
        }

        public void RefreshBuildingInfo()
        {
            RefreshLock();
            // With no building, or no sprite for its id, the image is disabled instead of showing
            // an empty sprite.
            buildingImage.sprite = LinkedBuilding != null ? buildingSprites.GetSpriteById(LinkedBuilding.Id) : null;
            buildingImage.enabled = buildingImage.sprite != null;

            buildingOrnament.ChangeBuilding(LinkedBuilding);
            buildingOrnament.Refresh();

            constructionCostsPanel.ChangeBuilding(LinkedBuilding);
            constructionCostsPanel.Refresh();

            // The builder canvas is shown only once the builder building is built.
            builderCanvas.enabled = TPSingleton<TownManager>.Instance.BuildingOwner.Builder.IsBuilt;
            // The layouts are rebuilt right after the cost displays are turned on or off, so their
            // sizes are correct in the same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(layout);
            LayoutRebuilder.ForceRebuildLayoutImmediate(constructionCostsPanel.transform as RectTransform);
            statGroupDisplay.ChangeLinkedStat(LinkedBuilding?.BuildingProfile.BuildingMainCarac);
            statGroupDisplay.Refresh();
            // Hidden when there is no building or it has no main stat.
            statGroupDisplay.gameObject.SetActive(LinkedBuilding?.BuildingProfile?.BuildingMainCarac != null);
            skillGroupDisplay.ChangeLinkedStat(LinkedBuilding?.BuildingProfile.BuildingPrimarySkill);
            skillGroupDisplay.Refresh();
            skillGroupDisplay.gameObject.SetActive(LinkedBuilding?.BuildingProfile?.BuildingMainCarac != null);
            resourcesConsumptionDisplay.Refresh();
            resourcesProductionDisplay.Refresh();
            RefreshText();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Localizer.onLocalize -= RefreshText;

            // Guarded because the TownManager singleton may already be gone when this popup is
            // destroyed.
            if (TPSingleton<TownManager>.Exist())
            {
                TPSingleton<TownManager>.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged -=
                    RefreshLockOnValueChanged;
            }
        }

        /// <summary>
        /// Subscribes here rather than in Awake because it needs the TownManager instance; the
        /// subscription is removed in OnDestroy.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            TPSingleton<TownManager>.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged +=
                RefreshLockOnValueChanged;
            OnPopupFinishOpening += HighlightNewAvailableBuilding;
        }

        void Awake()
        {
            Localizer.onLocalize += RefreshText;
        }

        void HighlightNewAvailableBuilding()
        {
            if (LinkedBuilding != null)
            {
                return;
            }

            int index = TPSingleton<TownManager>.Instance.BuildingOwner.FindBuildingTimelineIndex(LinkedBuilding);
        }

        void RefreshLock()
        {
            // The three elements follow one condition: with no building, or one that cannot be
            // paid, the button is disabled, the lock is shown and the label is hidden.
            buyButton.interactable = LinkedBuilding != null && LinkedBuilding.IsPayable();
            lockImage.enabled = LinkedBuilding == null || !LinkedBuilding.IsPayable();
            buttonText.SetActive(LinkedBuilding != null && LinkedBuilding.IsPayable());
        }

        /// <summary>
        /// A handler with no parameters, used for both the resource-changed events and the
        /// builder's ticket event.
        /// </summary>
        void RefreshLockOnValueChanged()
        {
            RefreshLock();
        }
        
        void RefreshText()
        {
            if (buildingName != null)
            {
                // Falls back to the no-building text when nothing is selected.
                buildingName.text = LinkedBuilding != null
                    ? Localizer.Get(LinkedBuilding.NameLocaKey)
                    : Localizer.Get("ConstructionPopup_NoBuilding");
            }
        }
    }
}
