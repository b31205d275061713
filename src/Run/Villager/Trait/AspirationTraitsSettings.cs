/*
 * Maps stats to aspiration traits from a designer-set table and picks an aspiration trait for a
 * villager from how their stats rank. Init must run before any lookup: it rebuilds three caches
 * from refLinkedTraitsWithStat, namely stat id to trait id, trait id to stat ids, and the set of
 * every linked stat id. GetAspirationTraitFromVillagerBestSkill reads the villager's final value
 * for each linked stat and groups equal values into ranks. It then picks a random stat from the
 * configured rank and resolves that stat's trait through the villager's trait item collection.
 */
using Framework.Save;
using Kingdom.Application;
using Kingdom.Application.Generic;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Trait.TraitEffect;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System.Collections.Generic;
using System.Linq;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait
{
    [CreateAssetMenu(fileName = "Aspiration Traits Settings", menuName = "Kingdom/Trait/Aspiration Traits Settings", order = 0)]
    public class AspirationTraitsSettings : SerializedScriptableObject
    {
        #region Fields

        /// <summary>
        /// Each tuple pairs an aspiration trait with the stats that lead to it. A stat listed under
        /// several traits maps to the first of those traits in array order.
        /// </summary>
        [SerializeField]
        private System.Tuple<Trait, Stat.Stat[]>[] refLinkedTraitsWithStat;

        [SerializeField]
        [Tooltip("If 1, get the 1st best skill and pick the related aspiration trait, 2 -> 2nd one, 3 -> 3rd one etc...")]
        private int bestSkillRankToPickTrait = 1;

        /// <summary>
        /// These caches are filled only by Init and stay empty until it runs.
        /// </summary>
        private Dictionary<string, string> dicoTraitIdFromStat = new Dictionary<string, string>();
        private Dictionary<string, List<string>> dicoStatsIdsRelatedToTrait = new Dictionary<string, List<string>>();
        private HashSet<string> allStatsRelatedToAspirationTrait = new HashSet<string>();

        #endregion

        #region Methods

        /// <summary>
        /// Returns null when the stat id is not linked to any aspiration trait.
        /// </summary>
        public string GetAspirationIdFromStat(string statId)
        {
            if (dicoTraitIdFromStat.ContainsKey(statId))
            {
                return dicoTraitIdFromStat[statId];
            }

            return null;
        }

        /// <summary>
        /// Returns a new array copied from the cached list, or null when the trait id is unknown.
        /// </summary>
        public string[] GetAspirationLinkedStatsId(string aspirationId)
        {
            if (dicoStatsIdsRelatedToTrait.ContainsKey(aspirationId))
            {
                return dicoStatsIdsRelatedToTrait[aspirationId].ToArray();
            }

            return null;
        }

        //Get the best
        public Trait GetAspirationTraitFromVillagerBestSkill(Villager villager)
        {
            // One entry per linked stat id, looked up on this villager.
            List<Stat.Stat> allStats = new List<Stat.Stat>();

            foreach(string id in allStatsRelatedToAspirationTrait)
            {
                allStats.Add(villager.StatsOwner.GetStatById(id));
            }

            allStats = allStats.OrderByDescending(aStat => aStat.GetFinalValue()).ToList();

            List<List<Stat.Stat>> statsOrdered = new List<List<Stat.Stat>>(); //List<Rank<List<Stat>>>

            // Because currentMaxStat starts at 0, the first non-zero value always opens a new
            // rank. The loop stops at the first stat worth exactly 0. Example: values 5, 5, 3, 0
            // give ranks [[5, 5], [3]], and the 0 is never ranked.
            float currentMaxStat = 0;
            for (int iStat = 0; iStat < allStats.Count; iStat++)
            {
                Stat.Stat stat = allStats[iStat];
                float statValue = stat.GetFinalValue();

                if (statValue == 0)
                {
                    break;
                }
                if (statValue != currentMaxStat)
                {
                    statsOrdered.Add(new List<Stat.Stat>() { stat });

                    currentMaxStat = statValue;
                }
                else
                {
                    statsOrdered[statsOrdered.Count - 1].Add(stat);
                }
            }

            string traitIdChosen;

            // Rank N is index N-1. With the ranks [[5, 5], [3]] and a rank setting of 1, one of
            // the two 5-valued stats is picked at random. With a setting of 3, the code falls back
            // to the lowest rank there is, [3]. With no ranks at all, it picks from every linked
            // stat.
            if (statsOrdered.Count > bestSkillRankToPickTrait - 1)
            {
                traitIdChosen = statsOrdered[bestSkillRankToPickTrait - 1].RandomElement().Id;
            }
            else if (statsOrdered.Count > 0)
            {
                traitIdChosen = statsOrdered[statsOrdered.Count - 1].RandomElement().Id;
            }
            else //Choose random from all stat related to aspiration trait, should not happen ^^
            {
                traitIdChosen = allStats.RandomElement().Id;
            }

            // The chosen stat always comes from the linked set, so it has a trait id in the
            // stat-to-trait cache.
            return villager.TraitsOwner.TraitItems.GetItem(GetAspirationIdFromStat(traitIdChosen));
        }

        /// <summary>
        /// Each cache is cleared, or recreated if null, so calling Init again rebuilds the caches
        /// rather than adding duplicates to them.
        /// </summary>
        public void Init()
        {
            if (dicoTraitIdFromStat == null)
            {
                dicoTraitIdFromStat = new Dictionary<string, string>();
            }
            else
            {
                dicoTraitIdFromStat.Clear();
            }

            if (dicoStatsIdsRelatedToTrait == null)
            {
                dicoStatsIdsRelatedToTrait = new Dictionary<string, List<string>>();
            }
            else
            {
                dicoStatsIdsRelatedToTrait.Clear();
            }

            if (allStatsRelatedToAspirationTrait == null)
            {
                allStatsRelatedToAspirationTrait = new HashSet<string>();
            }
            else
            {
                allStatsRelatedToAspirationTrait.Clear();
            }

            for (int iTraitWithStats = 0; iTraitWithStats < refLinkedTraitsWithStat.Length; iTraitWithStats++)
            {
                System.Tuple<Trait, Stat.Stat[]> traitWithStats = refLinkedTraitsWithStat[iTraitWithStats];
                for (int iStat = 0; iStat < traitWithStats.Item2.Length; iStat++)
                {
                    // STAT => TRAIT
                    if (!dicoTraitIdFromStat.ContainsKey(traitWithStats.Item2[iStat].Id))
                    {
                        dicoTraitIdFromStat.Add(traitWithStats.Item2[iStat].Id, traitWithStats.Item1.Id);
                    }


                    // TRAIT => STATS
                    if (!dicoStatsIdsRelatedToTrait.ContainsKey(traitWithStats.Item1.Id))
                    {
                        dicoStatsIdsRelatedToTrait.Add(traitWithStats.Item1.Id, new List<string> { traitWithStats.Item2[iStat].Id });
                    }
                    else
                    {
                        dicoStatsIdsRelatedToTrait[traitWithStats.Item1.Id].Add(traitWithStats.Item2[iStat].Id);
                    }


                    // Store each stats concerned by a trait
                    if (!allStatsRelatedToAspirationTrait.Contains(traitWithStats.Item2[iStat].Id))
                    {
                        allStatsRelatedToAspirationTrait.Add(traitWithStats.Item2[iStat].Id);
                    }
                }
            }
        }

        #endregion
    }
}
