/*
 * Keeps a building bonus on affectedStat equal to the sum, over occupied building slots, of
 * baseAmount plus an offset from bonusAmountRange scaled by the villager's current percentage in
 * statBonus. UpdateEffect removes the amount applied last time, recomputes it and applies the new
 * amount, so StatBonus holds exactly one contribution from this effect. While the effect is on, it
 * listens to each occupant's statBonus stat so a stat change re-runs UpdateEffect. The villagers
 * list records those subscriptions so RemoveRefreshByStat can undo them on refresh, disable or
 * scene restart.
 */
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Run.Stat;
using Kingdom.Run.Villager;
using UnityEngine;
using TPLib.Localization;

namespace Kingdom.Run.Building.BuildingPassive
{
    [System.Serializable]
    public class AffectAllStatsPassiveEffect : BuildingPassiveEffect
    {
        [SerializeField]
        private float baseAmount = 5;
        [SerializeField]
        private Vector2Int bonusAmountRange = new Vector2Int(-3, 3);
        [SerializeField]
        private Stat.Stat affectedStat;
        [SerializeField]
        private Stat.Stat statBonus;
        /// <summary>
        /// Villagers whose statBonus stat currently has UpdateEffect subscribed; cleared together
        /// with those subscriptions.
        /// </summary>
        private List<Villager.Villager> villagers = new List<Villager.Villager>();
        /// <summary>
        /// Amount this effect has currently added to StatBonus for affectedStat; UpdateEffect and
        /// DisableEffect subtract it before changing anything.
        /// </summary>
        private float currentBonus;

        public override string DescriptionLoca => Localizer.Format(DescriptionKey, affectedStat.StylizedLocalizedName, statBonus.StylizedLocalizedName, affectedStat.GetFormatedString((currentBonus), false, true));
        public override string ShortDescriptionLoca => Localizer.Format(ShortDescriptionKey, affectedStat.GetFormatedString((currentBonus), false, true), affectedStat.StylizedLocalizedName);

        public override void DisableEffect()
        {
            // The bonus is removed and currentBonus is zeroed, so a later UpdateEffect subtracts
            // nothing a second time.
            StatBonus.ChangeBuildingBonus(affectedStat.Id, -currentBonus);
            RemoveRefreshByStat();
            currentBonus = 0;
        }

        public override void EnableEffect()
        {
            UpdateEffect();
        }

        public override void Init()
        {
            currentBonus = 0;
            villagers.Clear();
        }

        public override void UpdateEffect()
        {
            // The old amount must be taken off before RefreshCurrentBonus overwrites currentBonus,
            // or it could never be removed.
            StatBonus.ChangeBuildingBonus(affectedStat.Id, -currentBonus);
            RefreshCurrentBonus();
            StatBonus.ChangeBuildingBonus(affectedStat.Id, currentBonus);
        }

        private void RefreshCurrentBonus()
        {
            float value = 0;
            // Drops the subscriptions from the previous pass first; without this, each refresh
            // would stack another UpdateEffect handler on every occupant.
            RemoveRefreshByStat();
            for (int i = 0; i < this.BuildingPassiveEffects.Building.BuildingSlots.Length; ++i)
            {
                Villager.Villager villager = this.BuildingPassiveEffects.Building.BuildingSlots[i].Villager;
                if (villager != null)
                {
                    villagers.Add(villager);
                    villagers[villagers.Count - 1].StatsOwner.GetStatById(statBonus.Id).OnStatChanged += UpdateEffect;
                    value += baseAmount;
                    if (statBonus != null)
                    {
                        // Example: a range of (-3, 3) gives rangeLength 6; a villager at 0.9 adds
                        // -3 + (int)5.4 = 2, so with baseAmount 5 that slot contributes 7. The
                        // cast truncates toward zero.
                        int rangeLength = bonusAmountRange.y - bonusAmountRange.x;
                        value += bonusAmountRange.x + (int)(rangeLength * villager.StatsOwner.GetStatById(statBonus.Id).GetCurrentPercentage());
                    }
                }
            }
            // RemoveRefreshByStat detaches this handler on its first line, so at most one
            // OnRestart subscription stays live.
            TPLib.TPSingleton<SceneLoader>.Instance.OnRestart += RemoveRefreshByStat;
            // TriggerEffectChanged fires only when the total actually differs.
            if (value != currentBonus)
            {
                currentBonus = value;
                TriggerEffectChanged();
            }
        }

        private void RemoveRefreshByStat()
        {
            for (int i = 0; i < villagers.Count; ++i)
            {
                villagers[i].StatsOwner.GetStatById(statBonus.Id).OnStatChanged -= UpdateEffect;
            }
            SceneLoader.Instance.OnRestart -= RemoveRefreshByStat;
            villagers.Clear();
        }
    }
}
