/*
 * Illegal building effect that gives the configured trait to one randomly chosen living villager
 * among those whose TraitsOwner accepts it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using TPLib.Localization;

namespace Kingdom.Run.Building.BuildingIllegal
{
    [Serializable]
    public class RandomAddTraitIllegalEffect : BuildingIllegalEffect
    {
        [SerializeField] Trait traitToAdd;

        public override string DescriptionLoca => Localizer.Format(DescriptionKey, Localizer.Get(traitToAdd.NameLocaKey));

        public override void Init() { }

        public override void TriggerEffect()
        {
            TownManager.Instance.BuildingOwner.Log("RandomAddTraitIllegalEffect triggered, trying to add the trait " + traitToAdd.Id + " to a random villager...");

            List<Villager.Villager> targetableVillagers = TownManager.Instance.VillagerOwner.LivingVillagers.FindAll(villager => villager.TraitsOwner.CanAddTrait(traitToAdd));
            // With no eligible villager the effect only logs and stops.
            if (targetableVillagers == null || targetableVillagers.Count <= 0)
            {
                TownManager.Instance.BuildingOwner.Log("RandomAddTraitIllegalEffect failed to add the trait " + traitToAdd.Id + " because we can't fing a targetable villager.");
                return;
            }
            // Shuffling and then taking index 0 picks a random eligible villager; with a single
            // eligible villager, that one always gets the trait.
            targetableVillagers.Shuffle();
            TownManager.Instance.BuildingOwner.Log("RandomAddTraitIllegalEffect succeed to add the trait " + traitToAdd.Id + " to " + targetableVillagers[0].Id + ".");
            targetableVillagers[0].TraitsOwner.AddTraits(new[] { traitToAdd });
        }
    }
}
