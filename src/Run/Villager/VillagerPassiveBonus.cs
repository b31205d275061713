/*
 * Holds the passive modifiers of one villager. These are production-speed and relation
 * production-speed bonuses keyed by work id or "All", affinity bonuses keyed by target,
 * multipliers for encounters and the three social relation kinds, and two date effect objects. The
 * getters add the entry for a specific key to the "All" entry, and the two production getters turn
 * a total below -1 into 0. Changes made through the affinity methods raise OnAffinityBonusChanged.
 * Reset returns most values to their defaults.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace Kingdom.Run.Villager
{
    public class VillagerPassiveBonus
    {
        #region Events
        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action OnAffinityBonusChanged = () => { };
        #endregion Events

        #region Parameters
        /// <summary>
        /// Keys are work ids plus the shared key "All"; a missing key adds nothing.
        /// </summary>
        public Dictionary<string, float> ProdSpeedBonus { get; set; } = new Dictionary<string, float>();
        public Dictionary<string, float> RelationProdSpeedBonus { get; set; } = new Dictionary<string, float>();
        public Dictionary<string, float> AffinityBonus { get; private set; } = new Dictionary<string, float>();
        /// <summary>
        /// These multipliers default to 1, whereas a missing dictionary bonus counts as 0.
        /// </summary>
        public float EncounterBonus { get; set; } = 1f;
        public float SocialRelationFriendshipBonus { get; set; } = 1f;
        public float SocialRelationRomanceBonus { get; set; } = 1f;
        public float SocialRelationLustBonus { get; set; } = 1f;
        #endregion Parameters

        #region Effects
        public DateAnswersNbEffects DateAnswersNbEffects { get; private set; } = new DateAnswersNbEffects();
        public DateStartingAffectionEffects DateStartingAffectionEffects { get; private set; } = new DateStartingAffectionEffects();
        #endregion Effects

        #region Affinity
        /// <summary>
        /// Add a number to the affeinity bonus from the target.
        /// </summary>
        public void AddAffinityBonus(string target, float valueToAdd)
        {
            // A new target starts at 0, so the first call stores exactly the added value.
            if (!AffinityBonus.ContainsKey(target))
            {
                AffinityBonus.Add(target, 0f);
            }
            AffinityBonus[target] += valueToAdd;
            OnAffinityBonusChanged();
        }

        /// <summary>
        /// Remove the number to the affeinity bonus from the target.
        /// </summary>
        public void TryRemoveAffinityBonus(string target, float valueToRemove)
        {
            // An unknown target is ignored and raises no event; an existing entry is kept even
            // when it drops to zero or below.
            if (AffinityBonus.ContainsKey(target))
            {
                AffinityBonus[target] -= valueToRemove;
                OnAffinityBonusChanged();
            }
        }
        #endregion Affinity

        #region ProductionSpeed
        /// <summary>
        /// A null worker counts as 1, while a worker with no bonus counts as 0. For example, one
        /// worker with a bonus of 0.5 and one null give (0.5 + 1) / 2 = 0.75. The LINQ Average
        /// throws on an empty sequence.
        /// </summary>
        public static float GetAverageProdSpeedBonus(IEnumerable<Villager> workers, string workId = "")
        {
            return workers.Average(worker => worker != null ? worker.PassiveBonus.GetProdSpeedBonus(workId) : 1f);
        }
        
        /// <summary>
        /// Adds the workId entry and the "All" entry; an empty workId skips the specific lookup. A
        /// total below -1 becomes 0 rather than -1: 0.3 + -0.5 gives -0.2, but -0.8 + -0.4 = -1.2
        /// gives 0.
        /// </summary>
        public float GetProdSpeedBonus(string workId = "")
        {
            float bonus = 0f;
            if (workId != string.Empty && ProdSpeedBonus.ContainsKey(workId))
            {
                bonus += ProdSpeedBonus[workId];
            }
            if (ProdSpeedBonus.ContainsKey("All"))
            {
                bonus += ProdSpeedBonus["All"];
            }
            if (bonus < -1f)
            {
                bonus = 0;
            }
            return bonus;
        }
        #endregion ProductionSpeed

        #region Relation
        /// <summary>
        /// Same summing and below -1 rule as GetProdSpeedBonus, applied to RelationProdSpeedBonus.
        /// </summary>
        public float GetRelationProdSpeedBonus(string workId = "")
        {
            float bonus = 0f;
            if (workId != string.Empty && RelationProdSpeedBonus.ContainsKey(workId))
            {
                bonus += RelationProdSpeedBonus[workId];
            }
            if (RelationProdSpeedBonus.ContainsKey("All"))
            {
                bonus += RelationProdSpeedBonus["All"];
            }
            if (bonus < -1f)
            {
                bonus = 0;
            }
            return bonus;
        }
        #endregion Relation

        #region Affinity
        /// <summary>
        /// Adds "PartnerMarriage" when the other villager is in the current villager's married
        /// couple, half of "PartnerRelation_" plus the other villager's Id, and "All". For example,
        /// entries of 2, 1 and 0.5 give 2 + 0.5 + 0.5 = 3. The total is not clamped.
        /// </summary>
        public float GetAffinityBonus(Villager currentVillager, Villager otherVillager)
        {
            float bonus = 0f;
            if (AffinityBonus.ContainsKey("PartnerMarriage") 
                && currentVillager.Family?.MarriedCouple != null
                && currentVillager.Family.MarriedCouple.IsInCouple(otherVillager))
            {
                bonus += AffinityBonus["PartnerMarriage"];
            }
            if (AffinityBonus.ContainsKey("PartnerRelation_" + otherVillager.Id))
            {
                bonus += AffinityBonus["PartnerRelation_" + otherVillager.Id] / 2f;
            }
            if (AffinityBonus.ContainsKey("All"))
            {
                bonus += AffinityBonus["All"];
            }
            return bonus;
        }
        #endregion Affinity

        /// <summary>
        /// Replaces ProdSpeedBonus and AffinityBonus with new dictionaries rather than clearing
        /// them, so references taken earlier keep the old entries. RelationProdSpeedBonus is left
        /// as it is, and OnAffinityBonusChanged is not raised.
        /// </summary>
        public void Reset()
        {
            DateAnswersNbEffects.Reset();
            DateStartingAffectionEffects.Reset();
            ProdSpeedBonus = new Dictionary<string, float>();
            AffinityBonus = new Dictionary<string, float>();
            EncounterBonus = 1f;
            SocialRelationFriendshipBonus = 1f;
            SocialRelationRomanceBonus = 1f;
            SocialRelationLustBonus = 1f;
        }
    }
}
