/*
 * Shows what a building's production yields: resource icons from stat-bonus production effects, a
 * bad-effect marker for illegal buildings and a good-effect marker for the others. An empty-state
 * image appears when none of these apply. ChangeBuilding moves the subscription to the
 * unlock-production event onto the new building, so a change in unlock state re-runs Refresh.
 * OnDestroy removes that subscription.
 */
using System;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Resource.Display.ResourceDisplays;
using TPLib;
using UnityEngine;
using UnityEngine.UI;


namespace Kingdom.Run.Building.BuildingPopup
{
    public class BuildingPopupEffectsGroup : MonoBehaviour
    {
        #region Properties
        public Building Building { get; private set; }
        #endregion

        [SerializeField]
        private ResourceIconDisplay[] displays;

        [SerializeField]
        private GameObject badEffectDisplay;

        [SerializeField]
        private GameObject goodEffectDisplay;

        [SerializeField]
        private Image emptyEffectImage;

        #region Methods
        public void ChangeBuilding(Building newBuilding)
        {
            if (newBuilding == Building)
                return;

            if (Building != null)
                Building.BuildingUpgrades.UnlockProduction.OnUnlockProductionChanged -= Refresh;
            Building = newBuilding;
            // Subscribes to the unlock change of the new building after leaving the previous one.
            Building.BuildingUpgrades.UnlockProduction.OnUnlockProductionChanged += Refresh;
        }

        private void OnDestroy()
        {
            if (Building != null)
                Building.BuildingUpgrades.UnlockProduction.OnUnlockProductionChanged -= Refresh;
        }

        public void Refresh()
        {
            if (Building == null)
                return;

            bool hasBreaked = false;
            var index = 0;
            bool canHaveBadEffect = Building != null
                && Building is IllegalBuilding;
            // An illegal building starts with a bad effect when any of its conditions is a
            // resource or random-resource condition.
            bool hasBadEffect = canHaveBadEffect && Building.BuildingEffects.HasConditions && Array.Find(Building.BuildingEffects.ProductionsEffects.ProductionConditions.Conditions
                , condition => condition is ResourceProductionCondition || 
                condition is RandomResourceProductionCondition) != null;
            bool hasGoodEffect = false;

            if (Building.BuildingEffects.HasProdEffects)
            {
                for (int i = 0; i < Building.BuildingEffects.ProductionsEffects.Effects.Length; i++)
                {
                    // Once every display slot is used, the remaining effects are not examined,
                    // including trait effects that would set a marker.
                    if (index >= displays.Length) {
                        hasBreaked = true;
                        break;
                    }
                    if (Building.BuildingEffects.ProductionsEffects.Effects[i] is ProduceResourceWithStatBonusEffect efficient)
                    {
                        for (int j = 0; j < efficient.ResourcesProduce.Length; j++)
                        {
                            if (index >= displays.Length) {
                                hasBreaked = true;
                                break;
                            }
                            // The second produced resource appears only while production is
                            // unlocked. Breaking at index 1 also skips any resources after it.
                            // Example: three produced resources while locked show only the first
                            // icon.
                            if (j == 1 && !Building.BuildingUpgrades.UnlockProduction.UnlockProductionState)
                                break;
                            displays[index].gameObject.SetActive(true);
                            displays[index].ChangeLinkedResource(efficient.ResourcesProduce[j].BaseResource.Resource);
                            index++;
                        }
                    }
                    else if (canHaveBadEffect && !hasBadEffect && Building.BuildingEffects.ProductionsEffects.Effects[i] is RandomAddTraitBuildingEffect)
                    {
                        // For illegal buildings, a random trait effect also counts as a bad
                        // effect.
                        hasBadEffect = true;
                    }
                    else if (!canHaveBadEffect && !hasGoodEffect && (Building.BuildingEffects.ProductionsEffects.Effects[i] is AddTraitWithStatBonusEffect
                        || Building.BuildingEffects.ProductionsEffects.Effects[i] is AffectServiceBuildingEffect))
                    {
                        // For other buildings, a trait-with-bonus effect or a service effect sets
                        // the good-effect marker.
                        hasGoodEffect = true;
                    }

                    if (hasBreaked) break;
                }
            }

            badEffectDisplay.SetActive(hasBadEffect);
            goodEffectDisplay.SetActive(hasGoodEffect);
            // The empty image appears only when no icon and neither marker is shown.
            emptyEffectImage.enabled = index == 0 && hasBadEffect == false && hasGoodEffect == false;

            for (; index < displays.Length; index++)
            {
                displays[index].gameObject.SetActive(false);
            }

        }
        #endregion
    }
}
