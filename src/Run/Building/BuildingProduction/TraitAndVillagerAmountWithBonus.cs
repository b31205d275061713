/*
 * Pairs a trait with an optional villager profile and a villager count that carries a skill bonus,
 * for AddTraitWithStatBonusEffect to read. Init must be called before the amount is used, and it
 * only forwards to the amount's own Init.
 */
using Kingdom.Run.Stat;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Profiling;
using Kingdom.Run.Villager.Trait;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingProduction
{
    [System.Serializable]
    public class TraitAndVillagerAmountWithBonus
    {
        [SerializeField]
        private Trait trait;
        
        [SerializeField, SerializeReference]
        private Profiling villagerProfile;

        [SerializeField]
        private VillagerAmountWithBonus villagerAmount;

        public Trait Trait => trait;
        public Profiling VillagerProfile => villagerProfile;
        public VillagerAmountWithBonus VillagerAmount => villagerAmount;

        public void Init() {
            villagerAmount.Init();
        }
    }
}
