/*
 * Compares a villager's final value for a referenced stat against a threshold, and shows that
 * value, formatted by the stat, in event tooltips.
 */
using System;
using Kingdom.Run.Town;
using UnityEngine;
using UnityEngine.Events;
using static Kingdom.Run.Stat.Stat;
using static TPLib.Localization.Localizer;

namespace Kingdom.Run.Villager.Profiling {
    [Serializable]
    public class StatProfiling : Profiling {
        public override string ShortDescription => "TODO Loca";

        [SerializeField]
        private Stat.Stat refStat;
        
        [SerializeField]
        [Tooltip("If true is it strictly less than age or if false higher or equal to stat value.")]
        private bool inferior;
        
        [SerializeField]
        private float value;

        public override bool HasCharacteristic(Villager villager) {
            // With inferior true the check passes only for a strictly smaller value; otherwise it
            // passes when the value is equal or greater. For a threshold of 65, a value of 65
            // fails the first mode and passes the second.
            bool hasAStatLesserThanValue = this.inferior ? villager.StatsOwner.GetStatById(this.refStat.Id).GetFinalValue() < this.value : villager.StatsOwner.GetStatById(this.refStat.Id).GetFinalValue() >= this.value;

            // The log states the stat id, the direction and the threshold.
            if (hasAStatLesserThanValue == false && Profiling.IsLogEnabled) {
                TPLib.TPSingleton<TownManager>.Instance.VillagerOwner.Log($"{villager.Id} failed the {nameof(StatProfiling)} (need the stat {this.refStat.Id} to be {(this.inferior ? "less" : "equal or higher")} than {this.value})." );
            }

            return hasAStatLesserThanValue;
        }
        
        /// <summary>
        /// Reads the villager's final value again on each call, so the tooltip follows the current
        /// stats.
        /// </summary>
        public override string GetLocalizedTextForEventTooltip(Villager villager) {
            return "<b>"
                   + TPLib.Localization.Localizer.Get(this.refStat.StylizedSmallLocalizedName)
                   + "</b>"
                   + " (<b>"
                   + refStat.GetFormatedString(villager.StatsOwner.GetStatById(this.refStat.Id).GetFinalValue())
                   + "</b>)";
        }
    }
}
