/*
 * Draws one worker's progress gauge for a single building slot and relays that worker's
 * production, consumption and trait events. ChangeBuildingSlot binds the gauge to a slot,
 * subscribing to the slot's gauge, villager and lock events and to the building-wide production,
 * trait and resource-need events; OnDestroy unbinds it by passing null. The fill is recomputed
 * from the slot on each gauge tick and after a scene load, and the whole object is hidden while
 * the slot is locked or has no villager. Building-wide events are filtered to this slot's villager
 * before being raised again as OnResourceChanged and OnTraitsApplied.
 */
using System;
using Kingdom.Application.Generic;
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Resource.Display.ResourceDisplays;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.Trait.Display.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.BuildingWorld
{
    public class BuildingWorldWorkerGauge : MonoBehaviour, IChangeResourceDisplay, IApplyTraitDisplay
    {
        [SerializeField] private Image                                gaugeContent;
        [SerializeField] private BuildingResourceProductionBubbleDisplayer bubbleDisplayer;

        [SerializeField] private Color legalColor = Color.white;
        [SerializeField] private Color illegalColor = Color.white;

        /// <summary>
        /// The slot the gauge currently follows; null until ChangeBuildingSlot binds one.
        /// </summary>
        private BuildingSlot buildingSlot;

        /// <summary>
        /// Both production and consumption by the watched villager are raised again through this
        /// event.
        /// </summary>
        public event Action<ResourceAmount[]> OnResourceChanged = delegate { };
        public event Action<Villager.Trait.Trait[], int[]> OnTraitsApplied = (trait, amounts) => { };

        /// <summary>
        /// Rebinding to the same slot does nothing. Handlers are removed from the old slot and its
        /// building before being added to the new one, and buildingSlot is replaced only at the
        /// end, so the removal still sees the old slot. The bubble displayer follows the new slot's
        /// building, or null.
        /// </summary>
        public void ChangeBuildingSlot(BuildingSlot newBuildingSlot)
        {
            if(newBuildingSlot == buildingSlot)
            {
                return;
            }

            if(buildingSlot != null)
            {
                buildingSlot.OnGaugeTimeChanged -= RefreshGauge;
                buildingSlot.OnVillagerChanged -= Display;
                buildingSlot.OnLockedChanged -= DisplayOnLockedChanged;
                
                if (buildingSlot.Building.BuildingEffects.HasProdEffects)
                {
                    if (buildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect != null)
                    {
                        buildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.OnWorkerResourcesProduced -= TriggerResourceProduceEvent;
                    }

                    if (buildingSlot.Building.BuildingEffects.ProductionsEffects.IllicitTraitAddition.TraitEffect != null)
                    {
                        buildingSlot.Building.BuildingEffects.ProductionsEffects.IllicitTraitAddition.TraitEffect.OnTraitApplied -= TriggerTraitAppliedEvent;
                    }
                }
                
                // Consumption from need conditions and from random production conditions goes
                // through the same handler as production.
                if (buildingSlot.Building.BuildingEffects.HasConditions)
                {
                    for (int i = 0; i < buildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceNeed.NeedConditions.Count; i++)
                    {
                        buildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceNeed.NeedConditions[i].OnWorkerResourcesConsumed -= TriggerResourceProduceEvent;
                    }
                    
                    for (int i = 0; i < buildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceNeed.RandomResourceProductionConditions.Count; i++)
                    {
                        buildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceNeed.RandomResourceProductionConditions[i].OnWorkerResourcesConsumed -= TriggerResourceProduceEvent;
                    }
                }
            }
            
            if (newBuildingSlot != null)
            {
                newBuildingSlot.OnGaugeTimeChanged += RefreshGauge;
                newBuildingSlot.OnVillagerChanged += Display;
                newBuildingSlot.OnLockedChanged += DisplayOnLockedChanged;

                if (newBuildingSlot.Building.BuildingEffects.HasProdEffects)
                {
                    if (newBuildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect != null)
                    {
                        newBuildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.OnWorkerResourcesProduced += TriggerResourceProduceEvent;
                    }

                    if (newBuildingSlot.Building.BuildingEffects.ProductionsEffects.IllicitTraitAddition.TraitEffect != null)
                    {
                        newBuildingSlot.Building.BuildingEffects.ProductionsEffects.IllicitTraitAddition.TraitEffect.OnTraitApplied += TriggerTraitAppliedEvent;
                    }
                }
                
                if (newBuildingSlot.Building.BuildingEffects.HasConditions)
                {
                    for (int i = 0; i < newBuildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceNeed.NeedConditions.Count; i++)
                    {
                        newBuildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceNeed.NeedConditions[i].OnWorkerResourcesConsumed += TriggerResourceProduceEvent;
                    }
                    
                    for (int i = 0; i < newBuildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceNeed.RandomResourceProductionConditions.Count; i++)
                    {
                        newBuildingSlot.Building.BuildingEffects.ProductionsEffects.ResourceNeed.RandomResourceProductionConditions[i].OnWorkerResourcesConsumed += TriggerResourceProduceEvent;
                    }
                }
            }

            if (bubbleDisplayer != null)
            {
                bubbleDisplayer.ChangeBuilding(newBuildingSlot?.Building);
            }

            buildingSlot = newBuildingSlot;
        }

        /// <summary>
        /// Hiding the whole object also runs OnDisable, which drops the scene-load handler until
        /// the gauge is shown again.
        /// </summary>
        private void Display(Villager.Villager worker)
        {
            if (buildingSlot == null)
            {
                return;
            }
            
            // Shown only when the slot is open and a villager works it.
            bool canDisplay = !buildingSlot.IsLocked && worker != null;
            
            gameObject.SetActive(canDisplay);
            
            if (canDisplay)
            {
                gaugeContent.color = worker != null ? legalColor : illegalColor;
            }
        }

        private void DisplayOnLockedChanged()
        {
            Display(buildingSlot.Villager);
        }

        #region Monobehaviour Callbacks
        /// <summary>
        /// Subscribes to scene-load completion again each time the gauge becomes active.
        /// </summary>
        private void OnEnable()
        {
            SceneLoader.Instance.OnFinishLoading += RefreshGaugeOnLoadFinished;
        }

        private void OnDisable()
        {
            // The scene loader may already be gone when the gauge is disabled during teardown.
            if (SceneLoader.Exist())
            {
                SceneLoader.Instance.OnFinishLoading -= RefreshGaugeOnLoadFinished;
            }
        }

        /// <summary>
        /// All slot and building handlers are removed here.
        /// </summary>
        private void OnDestroy()
        {
            ChangeBuildingSlot(null);
        }

        /// <summary>
        /// The argument is ignored and the fill is read from the slot, so a slot at 3 of 12 gauge
        /// time gives 0.25.
        /// </summary>
        private void RefreshGauge(float newWorkTime)
        {
            if (buildingSlot != null)
            {
                gaugeContent.fillAmount = (float) buildingSlot.CurrentGaugeTime / buildingSlot.GaugeCompleteTime;
            }
        }

        /// <summary>
        /// After a load, fill and visibility are rebuilt from the slot's current state; with no
        /// slot, both steps return without changing anything.
        /// </summary>
        private void RefreshGaugeOnLoadFinished()
        {
            RefreshGauge(0f);
            Display(buildingSlot?.Villager);
        }
        #endregion

        /// <summary>
        /// Effect events fire for every worker in the building; only those for this slot's villager
        /// are passed on.
        /// </summary>
        private void TriggerResourceProduceEvent(Villager.Villager worker, ResourceAmount[] resourceAmounts)
        {
            if (worker == buildingSlot?.Villager)
            {
                OnResourceChanged(resourceAmounts);
            }
        }
        
        private void TriggerTraitAppliedEvent(Villager.Villager worker, Villager.Trait.Trait[] traits, int[] amounts)
        {
            if (worker == buildingSlot?.Villager)
            {
                OnTraitsApplied?.Invoke(traits, amounts);
            }
        }
    }
}
