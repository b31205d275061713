/*
 * Need effect that raises or lowers one stat of the owning villager by a fixed float amount. It
 * describes itself with the stat's short styled name and its formatted value.
 */
using System;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Citizen.Need.NeedEffect {

    [Serializable]
    public class ChangeStatNeedEffect : NeedEffect {

        [SerializeField] private Stat.Stat targetStat;
        [SerializeField, Range(-10.0f, 10.0f)] private float statChangeValue = 1.0f;

        public override string EffectDescLocalised => Localizer.Format(EffectDescLocaKey, new string[] { targetStat.StylizedSmallLocalizedName,  targetStat.GetFormatedString(statChangeValue, false, true) });
        public override string Id { get { return Constants.Id; } }

        public override void TriggerEffect(Villager owner) {
            // Positive values go through IncreaseStat, and negative ones go through DecreaseStat
            // with the magnitude, so -0.5 decreases by 0.5; exactly 0 changes nothing.
            if (statChangeValue > 0.0f) owner.StatsOwner.IncreaseStat(targetStat.Id, statChangeValue);
            else if(statChangeValue < 0.0f) owner.StatsOwner.DecreaseStat(targetStat.Id, -statChangeValue);

        }

        public class Constants {
            public const string Id = "ChangeStat";
        }
    }
}
