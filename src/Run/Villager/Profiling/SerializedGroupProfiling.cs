/*
 * Stores a reusable list of profilings as an asset and passes a villager only when every entry
 * passes, acting as a logical AND. A null or empty list passes everyone.
 */
using Framework;
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.Events;

namespace Kingdom.Run.Villager.Profiling {
    [CreateAssetMenu(fileName = "Serialized Group Profiling 01", menuName = "Kingdom/Villager/Identity/New SerializedGroupProfiling")]
    public class SerializedGroupProfiling : SerializedScriptableObject, ICanProfile {
        [SerializeField]
        [SerializeReference]
        private Profiling[] profilings;

        [SerializeField]
        private string localizationKey;

        /// <summary>
        /// The name is looked up through the localizer on each read; nothing is cached.
        /// </summary>
        [SerializeField]
        public string LocalizedName => Localizer.Get(this.localizationKey);

        public bool HasCharacteristic(Villager villager) {
            if (this.profilings == null || this.profilings.Length == 0) {
                return true;
            }
            
            bool allCharactericsRequiredChecked = true;
            // The loop stops at the first failing entry, so later entries are not evaluated: for
            // entries A, B, C with B failing, C is never checked.
            for (int profilingIndex = 0; profilingIndex < this.profilings.Length; profilingIndex++) {
                if (this.profilings[profilingIndex].HasCharacteristic(villager) == false) {
                    allCharactericsRequiredChecked = false;
                    break;
                }
            }

            // The log names this asset so that a failing group can be traced.
            if (allCharactericsRequiredChecked == false && Profiling.IsLogEnabled) {
                TPLib.TPSingleton<TownManager>.Instance.VillagerOwner.Log(villager.Id + " failed the " + nameof(SerializedGroupProfiling) + " " + this.name + " (list of AND profilings)." );
            }

            return allCharactericsRequiredChecked;
        }
    }
}
