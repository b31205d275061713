/*
 * Serializable data holders, edited in the Unity inspector, for the social relation system:
 * encounter frequency values, node outcomes chosen by chance or by affinity, and trait lists for
 * each relation category. Every field is private and is exposed through a read-only property. Only
 * EncounterFrequency also has setters, so it is the one type here whose values can change at
 * runtime.
 */
using System;
using System.Collections.Generic;
using Kingdom.Run.Villager.Trait;
using UnityEngine;

namespace Kingdom.Run.Villager.SocialRelation
{
    /// <summary>
    /// Keeps the villager count in two forms, float and int. Each setter writes one field only, so
    /// nothing here keeps the two counts in agreement.
    /// </summary>
    [Serializable]
    public class EncounterFrequency
    {
        #region Fields private
        [SerializeField] private float floatVillagerCount;
        [SerializeField] private int villagerCount;
        [SerializeField] private float bonus;
        [SerializeField] private int dayCount;
        #endregion

        #region Properties
        public float FloatVillagerCount => floatVillagerCount;
        public int VillagerCount => villagerCount;
        public float Bonus => bonus;
        public int DayCount => dayCount;
        #endregion

        #region Public methods
        public void SetFloatVillagerCount(float floatVillagerCount) { this.floatVillagerCount = floatVillagerCount; }
        public void SetVillagerCount(int villagerCount) { this.villagerCount = villagerCount; }
        public void SetBonus(float bonus) { this.bonus = bonus; }
        public void SetDayCount(int dayCount) { this.dayCount = dayCount; }
        #endregion
    }

    [Serializable]
    public class SocialRelationNodeChance
    {
        #region Fields private
        /// <summary>
        /// Range only limits the inspector slider. Values written any other way are not clamped to
        /// 0..1. The chance is paired with Result, the node type it leads to.
        /// </summary>
        [SerializeField, Range(0f, 1f)] private float percentageChance;
        [SerializeField] private SocialRelationOwner.EnumNodeType result;
        #endregion

        #region Properties
        public float PercentageChance => percentageChance;
        public SocialRelationOwner.EnumNodeType Result => result;
        #endregion

    }
    [Serializable]
    public class SocialRelationCategory
    {
        #region Fields private
        [SerializeField] private SocialRelationOwner.EnumCategory category;
        /// <summary>
        /// Trait holds relation-specific traits for the category. The two random lists hold plain
        /// traits, split into a positive pool and a negative pool.
        /// </summary>
        [SerializeField] private List<RelationTrait> trait;
        [SerializeField] private List<Kingdom.Run.Villager.Trait.Trait> randomPositivetrait;
        [SerializeField] private List<Kingdom.Run.Villager.Trait.Trait> randomNegativetrait;
        #endregion

        #region Properties
        public SocialRelationOwner.EnumCategory Category => category;
        public List<RelationTrait> Trait => trait;
        public List<Kingdom.Run.Villager.Trait.Trait> RandomPositivetrait => randomPositivetrait;
        public List<Kingdom.Run.Villager.Trait.Trait> RandomNegativetrait => randomNegativetrait;
        #endregion
    }

    [Serializable]
    public class SocialRelationNodeAffinity
    {
        #region Fields private
        /// <summary>
        /// The class only stores the flag, the threshold and the resulting node type. It performs
        /// no comparison itself.
        /// </summary>
        [SerializeField] private bool superiorOrEqual;
        [SerializeField] private float affinityNeeded;
        [SerializeField] private SocialRelationOwner.EnumNodeType result;
        #endregion

        #region Properties
        public bool SuperiorOrEqual => superiorOrEqual;
        public float AffinityNeeded => affinityNeeded;
        public SocialRelationOwner.EnumNodeType Result => result;
        #endregion
    }
}
