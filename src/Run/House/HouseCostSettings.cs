/*
 * Works out the price of the next house from per-resource settings keyed on how many houses the
 * road already has. Each setting becomes active once that count reaches its threshold, and every
 * active setting contributes one cost computed from its formula and optional difficulty modifier.
 * Init must run first so each formula is initialised.
 */
using System;
using Kingdom.Application.Formula;
using Kingdom.Application.RunSettings;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.House
{
    [CreateAssetMenu(fileName = "House Cost Settings", menuName = "Kingdom/Road/House Cost Settings", order = 0)]
    public class HouseCostSettings : SerializedScriptableObject
    {
        [SerializeField] private HouseCostResourceSetting[] resourcesSettings;

        public void Init()
        {
            if (resourcesSettings == null || resourcesSettings.Length == 0)
            {
                return;
            }

            for (var i = 0; i < resourcesSettings.Length; i++)
            {
                resourcesSettings[i].Init();
            }
        }

        public ResourceCosts GetCurrentCost()
        {
            // Example: thresholds 0 and 3 with 2 houses built leave only the first setting active.
            var houseBuiltNb = TownManager.Instance.Road.Houses.Count;
            var activeResourcesSettings = Array.FindAll(resourcesSettings, resourceSetting => resourceSetting.IsActive(houseBuiltNb));
            if (activeResourcesSettings == null || activeResourcesSettings.Length == 0)
            {
                // No active setting means the next house is free, signalled by null.
                return null;
            }

            var resourceCosts = new ResourceCost[activeResourcesSettings.Length];
            for (var i = 0; i < activeResourcesSettings.Length; i++)
            {
                resourceCosts[i] = activeResourcesSettings[i].GetCost(houseBuiltNb);
            }

            return new ResourceCosts(resourceCosts, true);
        }
    }

    public class HouseCostResourceSetting
    {
        [SerializeField] private Resource.Resource resource;
        [SerializeField] private Formula costFormula;
        [SerializeField] private RunGlobalOrLocalDifficultyModifier difficultyModifier;
        [SerializeField] private int housesBuiltNbRequired;

        public void Init()
        {
            costFormula.Init();
        }

        public bool IsActive(int housesBuiltNb)
        {
            return housesBuiltNbRequired <= housesBuiltNb;
        }

        public ResourceCost GetCost(int houseNb)
        {
            if (!IsActive(houseNb))
            {
                return null;
            }

            // Called with the expression before its Value is read; keep that order.
            FormulaManager.FindGenericTownParameters(costFormula.Expression);

            var cost = (float)costFormula.Expression.Value;

            ///Local Override
            if (difficultyModifier != null)
            {
                // The modifier receives the resource's global formula, or null when none applies.
                cost = difficultyModifier.GetModifiedValue(cost, GetGlobalDifficultyModifierFormula());
            }

            // The cost is floored to a whole amount, so 12.7 becomes 12.
            var resourceCost = new ResourceCost(resource, Mathf.FloorToInt(cost), false);
            resourceCost.SetGlobalOrLocalDifficultyModifier(null);
            return resourceCost;
        }

        public RunDifficultyModifierFormula GetGlobalDifficultyModifierFormula()
        {
            var runDifficultyModifier = resource.ConsumptionDifficultyModifier;
            if (!difficultyModifier.DontApplyGlobalDifficultyModifier && runDifficultyModifier != null && runDifficultyModifier.HasActiveModifier)
            {
                return runDifficultyModifier.GetDifficultyModifierFormula();
            }

            return null;
        }
    }
}
