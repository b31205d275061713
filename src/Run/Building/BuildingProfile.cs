/*
 * Turns a building's workers' stats into bonus values through FormulaManager, each with its own
 * configured range: the main characteristic, morale read from TownManager.MoraleStat, and the
 * primary skill with a range supplied by the caller. Every bonus has a single-worker overload,
 * which hands the stat itself (or null) to GetStatRangeBonus, and a group overload, which averages
 * each worker's GetCurrentRatio and hands that mean to GetRangeBonus.
 */
using Kingdom.Application.Formula;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Class;
using Kingdom.Run.Villager.Work;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Kingdom.Run.Building
{
    [Serializable]
    public class BuildingProfile
    {
        [SerializeField] private Class buildingMainClass;
        [SerializeField] private Work linkedWork;

        /// <summary>
        /// Ranges are passed as they are to FormulaManager; morale defaults to 0..1 and the main
        /// characteristic to -1..0.33 unless set in the inspector.
        /// </summary>
        [SerializeField] private Vector2 moraleBonusRange = new Vector2(0f, 1f);
        [SerializeField] private Stat.Stat buildingMainCarac;
        [SerializeField] private Vector2 buildingMainCaracRange = new Vector2(-1f, 0.33f);

        [SerializeField] private Stat.Stat buildingPrimarySkill;


        public Class BuildingMainClass => this.buildingMainClass;
        public Stat.Stat BuildingMainCarac => this.buildingMainCarac;
        public Stat.Stat BuildingPrimarySkill => this.buildingPrimarySkill;
        public Work LinkedWork => this.linkedWork;


        public float GetMainCaracBonus(Villager.Villager worker)
        {
            // A null worker or an unset main characteristic yields a null stat, leaving the
            // outcome to GetStatRangeBonus.
            return FormulaManager.GetStatRangeBonus(
                (worker != null) && (BuildingMainCarac != null) ? worker.StatsOwner.GetStatById(BuildingMainCarac.Id) : null, buildingMainCaracRange);
        }

        public float GetMainCaracBonus(IEnumerable<Villager.Villager> workers)
        {
            // Null entries count as a ratio of 0, so ratios 0.6, 0.9 and a null worker average to
            // 0.5; an empty sequence makes Average throw InvalidOperationException.
            return FormulaManager.GetRangeBonus(workers.Average(
                    worker => worker != null ? worker.StatsOwner.GetStatById(BuildingMainCarac.Id).GetCurrentRatio() : 0f),
                buildingMainCaracRange);
        }

        public float GetMoraleBonus(Villager.Villager worker)
        {
            return FormulaManager.GetStatRangeBonus(
                (worker != null) ? worker.StatsOwner.GetStatById(TownManager.MoraleStat.Id) : null,
                moraleBonusRange);
        }

        public float GetMoraleBonus(IEnumerable<Villager.Villager> workers)
        {
            // Same averaging as the main-characteristic group overload, applied to the town-wide
            // morale stat.
            return FormulaManager.GetRangeBonus(workers.Average(
                    worker => worker != null ? worker.StatsOwner.GetStatById(TownManager.MoraleStat.Id)
                        .GetCurrentRatio() : 0f), moraleBonusRange);
        }

        public float GetSkillBonus(Villager.Villager worker, Vector2 skillBonusRange)
        {
            return FormulaManager.GetStatRangeBonus((worker != null && (buildingPrimarySkill != null)) ? worker.StatsOwner.GetStatById(buildingPrimarySkill.Id) : null, skillBonusRange);
        }

        public float GetSkillBonus(IEnumerable<Villager.Villager> workers, Vector2 skillBonusRange)
        {
            return FormulaManager.GetRangeBonus(workers.Average(
                    worker => worker != null ? worker.StatsOwner.GetStatById(buildingPrimarySkill.Id)
                        .GetCurrentRatio() : 0f), skillBonusRange);
        }
    }
}
