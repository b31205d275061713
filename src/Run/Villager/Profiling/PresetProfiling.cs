/*
 * Hands both the check and the short description to a referenced group asset; with no asset
 * assigned, every villager passes and the description is empty.
 */
using System;
using UnityEngine;

namespace Kingdom.Run.Villager.Profiling {
    [Serializable]
    public class PresetProfiling : Profiling {
        public override string ShortDescription {
            get {
                // The cast uses Unity's object-to-bool conversion, which is false for a missing or
                // destroyed asset.
                if (!(bool) this.preset) {
                    return string.Empty;
                } else {
                    return this.preset.LocalizedName;
                }
            }
        }

        [SerializeField]
        private SerializedGroupProfiling preset;

        public override bool HasCharacteristic(Villager villager) {
            if (this.preset == null) {
                return true;
            } else {
                return this.preset.HasCharacteristic(villager);
            }
        }
    }
}
