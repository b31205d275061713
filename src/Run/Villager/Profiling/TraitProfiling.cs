/*
 * Passes villagers that have the referenced trait, or lack it when dontHaveTrait is set, logs
 * failures, and describes itself through a localized format filled with the trait's name.
 */
using System;
using Kingdom.Run.Town;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.Events;

namespace Kingdom.Run.Villager.Profiling {
    [Serializable]
    public class TraitProfiling : Profiling {
        public override string ShortDescription {
            get {
                // The key ends with the flag's text, so the two modes map to two localization
                // entries ending in _True and _False.
                return Localizer.Format(this.LocaKeyPrefix + "_" + this.dontHaveTrait, Localizer.Get(this.refTrait.NameLocaKey));
            }
        }

        [SerializeField]
        [Tooltip("If true it will check if the villager DOES NOT have the trait, if false it will check if the villager DOES have it.")]
        private bool dontHaveTrait;
        
        [SerializeField]
        private Trait.Trait refTrait;

        public override bool HasCharacteristic(Villager villager) {
            bool hasTraitCondition = this.dontHaveTrait ? villager.TraitsOwner.HasTrait(this.refTrait.Id) == false : villager.TraitsOwner.HasTrait(this.refTrait.Id);
            
            // Logging runs only when the check failed and the shared log switch is on.
            if (hasTraitCondition == false && Profiling.IsLogEnabled) {
                TPLib.TPSingleton<TownManager>.Instance.VillagerOwner.Log(villager.Id + " failed the " + nameof(TraitProfiling) + " (need to " + (this.dontHaveTrait ? "not have" : "have") + " the trait " + this.refTrait.Id + ")." );
            }

            return hasTraitCondition;
        }
    }
}
