/*
 * Illegal building effect that gives one configured trait to every living villager whose
 * TraitsOwner accepts it, and logs through the building owner whether any villager qualified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using TPLib.Localization;

namespace Kingdom.Run.Building.BuildingIllegal
{
    [Serializable]
    public class AddTraitToAllIllegalEffect : BuildingIllegalEffect
    {
        [SerializeField] Trait traitToAdd;

        /// <summary>
        /// Fills the per-type description key with the trait's localized name.
        /// </summary>
        public override string DescriptionLoca => Localizer.Format(DescriptionKey, Localizer.Get(traitToAdd.NameLocaKey));

        public override void Init() { }

        public override void TriggerEffect()
        {
            TownManager.Instance.BuildingOwner.Log("AddTraitToAllIllegalEffect triggered, trying to add the trait " + traitToAdd.Id + " to a all living villagers...");

            // Filtering with CanAddTrait first means villagers who cannot take the trait are
            // skipped instead of being passed to AddTraits.
            List<Villager.Villager> targetableVillagers = TownManager.Instance.VillagerOwner.LivingVillagers.FindAll(villager => villager.TraitsOwner.CanAddTrait(traitToAdd));
            // With no eligible villager the effect only logs and stops, changing nothing.
            if (targetableVillagers == null || targetableVillagers.Count <= 0)
            {
                TownManager.Instance.BuildingOwner.Log("AddTraitToAllIllegalEffect failed to add the trait " + traitToAdd.Id + " because we can't find any targetable villagers.");
                return;
            }
            TownManager.Instance.BuildingOwner.Log("AddTraitToAllIllegalEffect succeed to add the trait " + traitToAdd.Id + " to a all living villagers.");
            for (int i = 0; i < targetableVillagers.Count; i++)
            {
                // Each villager gets its own call with a one-element array.
                targetableVillagers[i].TraitsOwner.AddTraits(new[] { traitToAdd });
            }
        }
    }
}
