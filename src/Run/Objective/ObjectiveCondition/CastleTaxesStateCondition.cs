/*
 * Becomes met when, with the castle built and a villager in its owner slot, every tax category
 * whose class has a configured entry passes that entry's level comparison. Each tax level change
 * re-evaluates all categories and stops at the first one that fails. Categories with no entry are
 * ignored. A pass sets isValid, which is never reset.
 */
using System;
using System.Linq;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Class;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    [Serializable]
    public class CastleTaxesStateCondition : ObjectiveCondition
    {
        [SerializeField] private TaxAndLevel[] taxesAndLevelTargeted;
        
        private bool isValid;

        protected override bool CheckConditionMet()
        {
            return isValid;
        }

        protected override void RegisterEvents()
        {
            // The taxer is reached through the town's castle at registration, so the castle has to
            // be reachable here, and unregistering must reach the same taxer for the removal to
            // take effect.
            TPSingleton<TownManager>.Instance.BuildingOwner.Castle.CastleTaxer.OnTaxLevelChanged += TaxLevelChanged;
        }

        protected override void UnregisterEvents()
        {
            TPSingleton<TownManager>.Instance.BuildingOwner.Castle.CastleTaxer.OnTaxLevelChanged -= TaxLevelChanged;
        }

        private void TaxLevelChanged()
        {
            if (IsConditionMet)
                return;

            // Without a built castle or a seated owner, the change is ignored and isValid stays
            // false.
            if (!TPSingleton<TownManager>.Instance.BuildingOwner.Castle.IsBuilt || TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OwnerSlot.Villager == null)
                return;
            
            CastleTaxCategory[] castleTaxer = TPSingleton<TownManager>.Instance.BuildingOwner.Castle.CastleTaxer.TaxCategories;
            for (int i = 0; i < castleTaxer.Length; i++)
            {
                CastleTaxCategory castleTaxerTaxCategory = castleTaxer[i];
                // Matches on class id; if several entries share a class, only the first one is
                // used.
                TaxAndLevel taxAndLevelFound = taxesAndLevelTargeted.FirstOrDefault(x => x.TaxClass.Id == castleTaxerTaxCategory.VillagerClass.Id);
                if (taxAndLevelFound != null)
                {
                    // The category's current level is compared against the entry level with that
                    // entry's comparison, and one failure ends the check without setting isValid;
                    // if no category matches any entry, the loop passes and the condition is met.
                    if (!castleTaxerTaxCategory.CurrentTaxLevel.GenericComparison(taxAndLevelFound.Level, taxAndLevelFound.Comparison))
                        return;
                }
            }

            isValid = true;
            UpdateConditionProgress();
        }
        
        [Serializable]
        public class TaxAndLevel
        {
            [SerializeField] private Class taxClass;
            [SerializeField] private int level;
            /// <summary>
            /// Comparison applied by default when an entry doesn't set one.
            /// </summary>
            [SerializeField] private TPHelpers.E_GenericComparison comparison = TPHelpers.E_GenericComparison.GreaterThanOrEqualTo; 

            public Class TaxClass => taxClass;
            public int Level => level;
            public TPHelpers.E_GenericComparison Comparison => comparison;
        }
    }
}
