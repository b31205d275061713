/*
 * Fills a UI image with the linked noble building's gauge progress, and re-raises the resources
 * its workers produce or consume through OnResourceChanged. ChangeBuilding moves every
 * subscription from the old building to the new one, refreshes the fill, and passes the building
 * on to the optional production bubble displayer. The fill is refreshed again when scene loading
 * finishes, and OnDestroy passes null to drop all subscriptions.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using Kingdom.Run.Villager;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.BuildingWorld
{
    public class NobleBuildingWorldWorkerGauge : MonoBehaviour, IChangeResourceDisplay
    {
        [SerializeField] Image gaugeContent;

        [SerializeField] BuildingResourceProductionBubbleDisplayer bubbleDisplayer;

        public event System.Action<ResourceAmount[]> OnResourceChanged = (_) => { };

        NobleBuilding nobleBuilding;

        public void ChangeBuilding(NobleBuilding newBuilding)
        {
            // Passing the same building, including null twice, does nothing, so repeated calls
            // never subscribe twice.
            if (newBuilding == nobleBuilding)
            {
                return;
            }

            if (nobleBuilding != null)
            {
                nobleBuilding.OnGaugeTimeChanged -= RefreshGauge;
                // This uses the same HasProdEffects and HasConditions tests as the subscription
                // below, so each handler attached there is detached here.
                if (nobleBuilding.BuildingEffects.HasProdEffects && nobleBuilding.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect != null)
                {
                    nobleBuilding.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.OnWorkerResourcesProduced -= TriggerResourceProduceEvent;
                }
                if (nobleBuilding.BuildingEffects.HasConditions)
                {
                    // HasConditions covers both the need conditions and the random production
                    // conditions, and both report through the same handler.
                    for (int i = 0; i < nobleBuilding.BuildingEffects.ProductionsEffects.ResourceNeed.NeedConditions.Count; i++)
                    {
                        nobleBuilding.BuildingEffects.ProductionsEffects.ResourceNeed.NeedConditions[i].OnWorkerResourcesConsumed -= TriggerResourceProduceEvent;
                    }
                    for (int i = 0; i < nobleBuilding.BuildingEffects.ProductionsEffects.ResourceNeed.RandomResourceProductionConditions.Count; i++)
                    {
                        nobleBuilding.BuildingEffects.ProductionsEffects.ResourceNeed.RandomResourceProductionConditions[i].OnWorkerResourcesConsumed -= TriggerResourceProduceEvent;
                    }
                }
            }

            if (newBuilding != null)
            {
                newBuilding.OnGaugeTimeChanged += RefreshGauge;
                if (newBuilding.BuildingEffects.HasProdEffects && newBuilding.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect != null)
                {
                    newBuilding.BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.OnWorkerResourcesProduced += TriggerResourceProduceEvent;
                }
                if (newBuilding.BuildingEffects.HasConditions)
                {
                    for (int i = 0; i < newBuilding.BuildingEffects.ProductionsEffects.ResourceNeed.NeedConditions.Count; i++)
                    {
                        newBuilding.BuildingEffects.ProductionsEffects.ResourceNeed.NeedConditions[i].OnWorkerResourcesConsumed += TriggerResourceProduceEvent;
                    }
                    for (int i = 0; i < newBuilding.BuildingEffects.ProductionsEffects.ResourceNeed.RandomResourceProductionConditions.Count; i++)
                    {
                        newBuilding.BuildingEffects.ProductionsEffects.ResourceNeed.RandomResourceProductionConditions[i].OnWorkerResourcesConsumed += TriggerResourceProduceEvent;
                    }
                }
                // The field is set before RefreshGauge because that method reads the field, not
                // its argument. The assignment at the end repeats this and also covers null.
                nobleBuilding = newBuilding;
                RefreshGauge(newBuilding.CurrentGaugeTime);
            }

            // The bubble displayer is optional and also receives null when the gauge is cleared.
            if (bubbleDisplayer != null) bubbleDisplayer.ChangeBuilding(newBuilding);

            nobleBuilding = newBuilding;
        }

        private void OnEnable()
        {
            // OnDisable removes this handler, guarded by Exist.
            TPSingleton<SceneLoader>.Instance.OnFinishLoading += RefreshGaugeOnLoadFinished;
        }

        private void OnDisable()
        {
            if (TPSingleton<SceneLoader>.Exist())
                TPSingleton<SceneLoader>.Instance.OnFinishLoading -= RefreshGaugeOnLoadFinished;
        }

        private void OnDestroy()
        {
            ChangeBuilding(null);
        }

        void RefreshGauge(float newWorkTime)
        {
            if (nobleBuilding != null)
            {
                // The fill comes from the building's own values, so the argument is ignored; for
                // example, 3 of 12 gives 0.25. A GaugeCompleteTime of zero makes the float
                // division give Infinity or NaN.
                gaugeContent.fillAmount = (float)nobleBuilding.CurrentGaugeTime / (float)nobleBuilding.GaugeCompleteTime;
            }
        }

        void RefreshGaugeOnLoadFinished()
        {
            // The argument is unused by RefreshGauge.
            RefreshGauge(0f);
        }

        void TriggerResourceProduceEvent(Villager.Villager worker, ResourceAmount[] resourceAmounts)
        {
            // The worker is dropped, and produced and consumed amounts go through the same event.
            OnResourceChanged(resourceAmounts);
        }
    }
}
