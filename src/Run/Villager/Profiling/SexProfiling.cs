/*
 * Passes villagers whose physical identity's Female flag equals the configured flag, and logs a
 * failure when profiling logs are enabled.
 */
using System;
using Kingdom.Run.Town;
using UnityEngine;
using static TPLib.Localization.Localizer;

namespace Kingdom.Run.Villager.Profiling {
    [Serializable]
    public class SexProfiling : Profiling {
        public override string ShortDescription {
            get {
                // The key ends with the bool's text, e.g. Profiling_ShortDesc_SexProfiling_True
                // when isFemale is true.
                return Get(this.LocaKeyPrefix + "_" + this.isFemale);
            }
        }

        [SerializeField]
        private bool isFemale;

        public override bool HasCharacteristic(Villager villager) {
            bool sexHasToBe = villager.Identity.PhysicalIdentity.Female == this.isFemale;
            if (sexHasToBe == false && Profiling.IsLogEnabled) {
                TPLib.TPSingleton<TownManager>.Instance.VillagerOwner.Log(villager.Id + " failed the " + nameof(SexProfiling) + " (need to be a " + (isFemale ? "female" : "male") + ")." );
            }
            return sexHasToBe;
        }
    }
}
