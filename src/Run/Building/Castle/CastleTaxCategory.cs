/*
 * Manages one villager class's tax rate at the castle as an index into serialized tax levels,
 * along with the previous index. Init must run first: it sets up each level, applies taxStartLevel
 * and subscribes to run, villager, castle-owner and class events, all of which are undone on
 * restart. A level change or a relevant event recomputes production by removing the previous
 * level's resource production and, if the castle taxer can earn taxes, setting the current level's
 * production. ApplyCategoryTaxes triggers the current level's effects, and Serialize saves only
 * the current index.
 */
using System;
using System.Linq;
using Framework.Save;
using Kingdom.Application.Generic;
using static Kingdom.Run.Resource.ResourceProduction;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Class;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Building.Castle
{
    [Serializable]
    public class CastleTaxCategory : ISerializable
    {
        #region Events and Delegates

        public event Action OnTaxLevelChanged = () => { };

        public class CastleTaxCategorySerialized : ISerializedData
        {
            public int TaxLevel { get; set; }
        }
        #endregion


        #region Properties
        public int CurrentTaxLevel { get; private set; }
        /// <summary>
        /// -1 means there is no earlier level, and RemoveTaxResourceProduction treats it as nothing
        /// to remove.
        /// </summary>
        public int PreviousTaxLevel { get; private set; } = -1;

        public CastleTaxLevel[] TaxLevels => taxLevels;

        public Class VillagerClass => villagerClass;

        /// <summary>
        /// This goes through the town's castle, so the castle must exist whenever this is read.
        /// </summary>
        private CastleTaxer CastleTaxer => TownManager.Instance.BuildingOwner.Castle.CastleTaxer;

        #endregion


        #region Fields

        [SerializeField] private Class villagerClass;

        [SerializeField] private ResourceProductionType taxesProductionType;

        [SerializeField] private CastleTaxLevel[] taxLevels;

        [SerializeField] private int taxStartLevel;

        #endregion


        #region Methods

        public void ApplyCategoryTaxes()
        {
            TownManager.Instance.BuildingOwner.Log($"Trigger the castle {villagerClass?.Id} tax level {CurrentTaxLevel}/{taxLevels.Length - 1}.", CLogLevel.Recap);
            taxLevels[CurrentTaxLevel].TriggerEffects();
        }

        public void ChangeTaxLevel(int newTaxLevel)
        {
            // Out-of-range requests are clamped. With four levels, 7 becomes 3 and -2 becomes 0. A
            // clamped value equal to the current one changes nothing and raises no event.
            newTaxLevel = Mathf.Clamp(newTaxLevel, 0, taxLevels.Length - 1);

            #region IGNORE_IF_SAME
            if (newTaxLevel == CurrentTaxLevel)
                return;
            #endregion

            PreviousTaxLevel = CurrentTaxLevel;

            TownManager.Instance.BuildingOwner.Log($"Change the castle tax level of {villagerClass?.Id} from {CurrentTaxLevel} => {newTaxLevel}.", CLogLevel.Recap);
            CurrentTaxLevel = newTaxLevel;

            OnTaxLevelChanged();
        }

        public void Init()
        {
            // Starting from 0, applying a start level of 2 records 0 as the previous level, while
            // a start level of 0 changes nothing.
            CurrentTaxLevel = 0;
            PreviousTaxLevel = -1;

            if (taxLevels != null)
            {
                for (int i = 0; i < taxLevels.Length; i++)
                {
                    taxLevels[i].Init(villagerClass, i);
                    taxLevels[i].CreateUniqueIdentifier(i);
                }

                // The RefreshOnTaxChanged handler is subscribed only after this call, so the first
                // change does not recompute production. That happens later, on run start or
                // another subscribed event.
                ChangeTaxLevel(taxStartLevel);
            }

            SceneLoader.Instance.OnRestart += CheckOnRestart;
            SceneLoader.Instance.OnRunStarted += RefreshOnTaxChanged;

            TownManager.Instance.VillagerOwner.OnVillagerListChanged += RefreshOnTaxChanged;
            CastleTaxer.LinkedCastle.OwnerSlot.OnVillagerChanged += CheckOnSovereignChanged;
            ClassesOwner.OnVillagerClassChanged += CheckVillagerClassChanged;

            OnTaxLevelChanged += RefreshOnTaxChanged;
        }

        public CastleTaxLevel GetCurrentTaxLevel()
        {
            return taxLevels[CurrentTaxLevel];
        }

        /// <summary>
        /// Returns null at the top level. With four levels, level 3 has no next.
        /// </summary>
        public CastleTaxLevel GetNextTaxLevel()
        {
            if (CurrentTaxLevel + 1 == taxLevels.Length)
                return null;

            return taxLevels[CurrentTaxLevel + 1];
        }

        public CastleTaxLevel GetPreviousTaxLevel()
        {
            if (CurrentTaxLevel - 1 == -1)
                return null;

            return taxLevels[CurrentTaxLevel - 1];
        }

        private void CheckOnRestart()
        {
            SceneLoader.Instance.OnRestart -= CheckOnRestart;
            SceneLoader.Instance.OnRunStarted -= RefreshOnTaxChanged;

            TownManager.Instance.VillagerOwner.OnVillagerListChanged -= RefreshOnTaxChanged;
            CastleTaxer.LinkedCastle.OwnerSlot.OnVillagerChanged -= CheckOnSovereignChanged;
            ClassesOwner.OnVillagerClassChanged -= CheckVillagerClassChanged;

            OnTaxLevelChanged -= RefreshOnTaxChanged;
        }

        /// <summary>
        /// A villager entering the castle owner slot restores production, and an empty owner slot
        /// removes the current level's production.
        /// </summary>
        private void CheckOnSovereignChanged(Villager.Villager newVillager)
        {
            if (newVillager != null)
                RefreshOnTaxChanged();
            else
                RemoveTaxResourceProduction(CurrentTaxLevel);
        }

        /// <summary>
        /// Reacts to a villager joining or leaving this class, judged by either its current or its
        /// previous class id.
        /// </summary>
        private void CheckVillagerClassChanged(Villager.Villager newVillager)
        {
            if (newVillager != null &&
                (newVillager.ClassesOwner.CurrentClass.Id == VillagerClass.Id || newVillager.ClassesOwner.PreviousClassId == VillagerClass.Id))
            {
                RefreshOnTaxChanged();
            }
        }

        /// <summary>
        /// The previous level's entries are removed before the current ones are set, because
        /// production is keyed by each CastleTaxLevel and an old level would otherwise keep
        /// producing. When the taxer cannot earn taxes, the removal still happens but nothing new
        /// is set.
        /// </summary>
        private void RefreshOnTaxChanged()
        {
            RemoveTaxResourceProduction(PreviousTaxLevel);

            if (!TownManager.Instance.BuildingOwner.Castle.CastleTaxer.CanEarnTaxes)
                return;

            foreach (var resourceProduction in taxLevels[CurrentTaxLevel].ResourceEarned)
            {
                TownManager.Instance.ResourcesOwner.GetResourceById(resourceProduction.Resource.Id).ChangeProduction(taxLevels[CurrentTaxLevel], taxesProductionType, taxLevels[CurrentTaxLevel].GetResourceProduction(resourceProduction.EvaluateResourceAmount()));
            }
        }

        private void RemoveTaxResourceProduction(int taxLevelIndex)
        {
            // Skips the -1 marker. Otherwise it passes int.MinValue as the amount for each of that
            // level's resources under this category's production type.
            if (taxLevelIndex != -1)
            {
                foreach (var resourceProduction in taxLevels[taxLevelIndex].ResourceEarned)
                {
                    TownManager.Instance.ResourcesOwner.GetResourceById(resourceProduction.Resource.Id).ChangeProduction(taxLevels[taxLevelIndex], taxesProductionType, int.MinValue);
                }
            }
        }

        private int GetMaxTaxLevelIndex()
        {
            if (taxLevels == null || taxLevels.Length == 0)
                return 0;

            return taxLevels.Length - 1;
        }

        public void Deserialize(ISerializedData serializedData)
        {
            // Restores through ChangeTaxLevel, so the saved value is clamped and the change event
            // fires only if the value differs.
            CastleTaxCategorySerialized castleTaxCategorySerialized = serializedData as CastleTaxCategorySerialized;

            ChangeTaxLevel(castleTaxCategorySerialized.TaxLevel);
        }

        public ISerializedData Serialize()
        {
            return new CastleTaxCategorySerialized
            {
                TaxLevel = CurrentTaxLevel
            };
        }
        #endregion
    }
}
