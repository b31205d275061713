/*
 * Illegal building effect that rolls against killChances and, on success, picks one random living
 * villager and kills them if CanDie allows it. Every outcome is logged as a warning.
 */
using System;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Log;
using UnityEngine;
using TPLib.Localization;

namespace Kingdom.Run.Building.BuildingIllegal
{
    [Serializable]
    public class RandomKillIllegalEffect : BuildingIllegalEffect
    {
        [SerializeField, Range(0, 1)] float killChances = 0.05f;

        /// <summary>
        /// The chance is shown as a whole percent, so 0.05 appears as 5.
        /// </summary>
        public override string DescriptionLoca => Localizer.Format(DescriptionKey, Mathf.RoundToInt(killChances * 100));

        public override void Init() { }
        public override void TriggerEffect()
        {
            TownManager.Instance.BuildingOwner.Log("RandomKillIllegalEffect try to kill randomly a villager...", CLogLevel.WARNING);
            // Unity's float Random.Range includes both bounds, and a kill needs a roll strictly
            // below killChances, so a chance of 0 never kills.
            float result = UnityEngine.Random.Range(0f, 1f);
            if (result < killChances)
            {
                Villager.Villager killedVillager = TownManager.Instance.VillagerOwner.LivingVillagers.RandomElement();
                // Only one villager is drawn; if that villager cannot die, or none is drawn, no
                // other villager is tried.
                if (killedVillager != null && killedVillager.CanDie)
                {
                    TownManager.Instance.BuildingOwner.Log("RandomKillIllegalEffect success ==> Kill " + killedVillager.Id + ".", CLogLevel.WARNING);
                    killedVillager.Die();
                    return;
                }
                TownManager.Instance.BuildingOwner.Log("RandomKillIllegalEffect kill failed because we can not find a valid living villager.", CLogLevel.WARNING);
                return;
            }
            TownManager.Instance.BuildingOwner.Log($"RandomKillIllegalEffect kill random failed ({result} < {killChances}).", CLogLevel.WARNING);
        }
    }
}
