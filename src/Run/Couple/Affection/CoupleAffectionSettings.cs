/*
 * Holds the inspector-tuned data for couple affection: the payout period, ascending affection
 * bounds with their rewards, a per-answer affection table for dating, a formula for affection
 * gained outside dating, and one icon per level. Init must run before EveryObtainableResources is
 * read or the formula is used. Init builds that resource list from the ranges and initialises the
 * formula.
 */
using System.Collections.Generic;
using Kingdom.Application.Formula;
using Kingdom.Run.Resource;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Couple.Affection
{
    [System.Serializable]
    public class CoupleAffectionSettings
    {
        [SerializeField, Range(0, 360), Tooltip("After this period of time, the couple will produce resources based on affection.")]
        private int daysCountToProduceResources = 30;
        [SerializeField, Tooltip("How many are earned when the days count is finished depending on the couple affection.")]
        private List<ResourcesEarnRange> resourceEarnedRanges = new List<ResourcesEarnRange>();

        /// <summary>
        /// Empty until Init fills it; ClearResourceProduction relies on it to cover every resource
        /// a couple might produce.
        /// </summary>
        public List<Resource.Resource> EveryObtainableResources { get; private set; } = new List<Resource.Resource>();
        
        public int DaysCountToProduceResources
        {
            get => daysCountToProduceResources;
        }

        public List<ResourcesEarnRange> ResourceEarnedRanges
        {
            get => resourceEarnedRanges;
        }
        
        [Tooltip("How many affection the future couple will earn when the player choose a right answer in the dating."),
        SerializeField, Range(0, 1)]
        private float[] goodAnswersAffectionEarned;
        [SerializeField, Tooltip("This is the affection value earned by couples who met outside of the dating, like in an event or with a dev console command.")]
        private Formula affectionEarnedWithoutDating;

        [SerializeField]
        private DataSpriteTable affectionIcons;

        /// <summary>
        /// Unmarried or missing couples get no icon.
        /// </summary>
        public Sprite GetAffectionIcon(Kingdom.Run.Couple.Couple couple)
        {
            if (couple == null || !couple.IsMarried())
            {
                return null;
            }
            
            return GetAffectionIcon(CoupleAffection.GetAffectionLevel(couple.CoupleAffection.GetAffection()));
        }
        
        public Sprite GetAffectionIcon(int affectionLevel)
        {
            // Levels past the icon table use the last sprite: with 5 sprites, level 7 maps to
            // index 4, which also covers the Count level above every bound.
            return affectionIcons.GetSpriteAt(Mathf.Min(affectionLevel, affectionIcons._Sprites.Length - 1));
        }

        public float GetAnswersAffectionEarned(int goodAnswersCount = 0)
        {
            // A missing or empty table means no affection is earned.
            if (goodAnswersAffectionEarned == null || goodAnswersAffectionEarned.Length == 0)
            {
                return 0f;
            }
            
            // Counts beyond the table use its last entry: with 3 entries, 5 good answers read
            // index 2.
            return goodAnswersAffectionEarned[Mathf.Min(goodAnswersCount, goodAnswersAffectionEarned.Length - 1)];
        }

        public float GetAffectionEarnedWithoutDating()
        {
            // FindGenericTownParameters runs on each call before Value is read; nothing is cached
            // here.
            FormulaManager.FindGenericTownParameters(affectionEarnedWithoutDating.Expression);

            return (float)affectionEarnedWithoutDating.Expression.Value;
        }

        public void Init()
        {
            affectionEarnedWithoutDating.Init();
            EveryObtainableResources = GetEveryObtainableResources();
        }

        private List<Resource.Resource> GetEveryObtainableResources()
        {
            List<Resource.Resource> everyObtainableResources = new List<Resource.Resource>();
            foreach (var resourceEarnedRange in resourceEarnedRanges)
            {
                foreach (var resourceAmount in resourceEarnedRange.ResourcesAmount)
                {
                    // Duplicates across ranges are dropped; the list keeps the order in which
                    // resources first appear.
                    if (!everyObtainableResources.Contains(resourceAmount.Resource))
                    {
                        everyObtainableResources.Add(resourceAmount.Resource);
                    }
                }
            }

            return everyObtainableResources;
        }

        [System.Serializable]
        public class ResourcesEarnRange
        {
            /// <summary>
            /// Upper bound for this level, compared with &lt;= in GetAffectionLevel, so a value
            /// equal to the bound belongs to this level.
            /// </summary>
            [SerializeField]
            private float range;
            [SerializeField]
            private ResourceAmount[] resourcesAmount;
            public float Range => this.range;

            public ResourceAmount[] ResourcesAmount => this.resourcesAmount;
        }
    }
}
