/*
 * Combines several of an owner's stats into one stat. Its final value is the sum of the members'
 * final values plus the group's own bonus, clamped to bounds summed from the members. Init must
 * run once the owner's stats exist: it swaps the configured members for the owner's live stats by
 * id, subscribes to their events and records the highest one. Member value changes then re-raise
 * the group's value event with the recomputed total and refresh the best stat. The group keeps no
 * value of its own, so setting a flat value does nothing and saving stores 0.
 */
#define UNITY_ASSERTIONS
using System.Text;
using Framework;
using Framework.Save;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using TooltipClientInterfaces = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Stat
{
    [CreateAssetMenu(fileName = "Stat Group 01", menuName = "Kingdom/Stat/New StatGroup")]
    public class StatGroup : Stat, ISerializable
    {
        #region public properties     
        public Stat BestStat => bestStat;

        public override Vector2 Boundaries => boundaries;

        public Stat[] GroupedStats => groupedStats;
        #endregion

        #region public methods
        /// <summary>
        /// statToCopy must be a StatGroup. Each member is cloned as a new instance carrying that
        /// member's configuration, and Init later replaces the clones with the owner's stats.
        /// </summary>
        public override void CopyStat(Stat statToCopy)
        {
            base.CopyStat(statToCopy);
            StatGroup statGroup = statToCopy as StatGroup;
            groupedStats = new Stat[statGroup.GroupedStats.Length];
            Stat statToAdd = null;
            for (int k = 0; k < statGroup.groupedStats.Length; k++)
            {
                statToAdd = statGroup.GroupedStats[k].CreateInstance();
                statToAdd.CopyStat(statGroup.GroupedStats[k]);
                groupedStats[k] = statToAdd;
            }
            
            bestValue = 0.0f;
        }

        public override Stat CreateInstance()
        {
            return ScriptableObject.CreateInstance<StatGroup>();
        }
        
        public float GetAverageCurrentRatio()
        {
            // Dividing every term by the member count cancels out, so this equals GetCurrentRatio
            // on the group.
            return (GetFinalValue() / GroupedStats.Length - Boundaries.x / GroupedStats.Length) / (Boundaries.Length() / GroupedStats.Length);
        }

        public override float GetFinalValue()
        {
            float finalValue = 0;
            for (int k = 0; k < groupedStats.Length; k++)
            {
                finalValue += groupedStats[k].GetFinalValue();
            }
            
            // Before Init the plain sum is returned unclamped.
            if(StatBonus == null) return finalValue;
            
            return Mathf.Clamp((finalValue + StatBonus.GetStatBonus()), Boundaries.x, Boundaries.y);
        }

        public override void Init(bool reset = false)
        {
            base.Init(reset);
            int minBoundary = 0;
            int maxBoundary = 0;
            Stat stat = null;
            for (int k = 0; k < groupedStats.Length; k++)
            {
                // The owner must hold a stat with each member's id.
                stat = StatsOwner.GetStatById(groupedStats[k].Id);
                // Member bounds are truncated to whole numbers and summed: three members bounded
                // (0, 100) give (0, 300).
                minBoundary += (int)stat.Boundaries.x;
                maxBoundary += (int)stat.Boundaries.y;
                // With reset set, the handlers are not attached again, so calling Init a second
                // time does not subscribe twice.
                if (reset == false)
                {
                    stat.OnStatChanged += StatChanged;
                    stat.OnCurrentValueChanged += StatValueChanged;
                }
                groupedStats[k] = stat;
                // Compares strictly against the current bestValue, so ties keep the earlier
                // member. If every member is at 0 on a first run, no best stat is set.
                if (stat.GetFinalValue() > bestValue)
                {
                    bestValue = stat.GetFinalValue();
                    bestStat = stat;
                }
            }
            boundaries = new Vector2Int(minBoundary, maxBoundary);
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Empty because the group's value is derived from its members.
        /// </summary>
        public override void SetFlatValue(float newValue)
        {
            
        }

        protected override void StatValueChanged(float value)
        {
            // Ignores the member's value and raises the group's own total instead.
            base.StatValueChanged(GetFinalValue());
            bestValue = 0;
            for (int k = 0; k < groupedStats.Length; k++)
            {
                // Because bestValue was reset to 0 and the test is >=, any member qualifies and
                // ties go to the later one.
                if (groupedStats[k].GetFinalValue() >= bestValue)
                {
                    bestStat = groupedStats[k];
                    bestValue = groupedStats[k].GetFinalValue();
                }
            }
        }
        #endregion

        public override ISerializedData Serialize()
        {
            // Only 0 is saved; the total is rebuilt from the members.
            StatGroupSerialized statSerialized = new StatGroupSerialized {Value = 0f};
            return statSerialized;
        }
        
        public class StatGroupSerialized : StatSerialized, ISerializedData
        {
        }
        
        /// <summary>
        /// Replaced in Init by the summed member bounds.
        /// </summary>
        [HideInInspector, SerializeField] private Vector2Int boundaries = new Vector2Int(0, 100);

        /// <summary>
        /// Holds the configured templates at first and the owner's live stats after Init.
        /// </summary>
        [SerializeField] private Stat[] groupedStats = default;
        
        private float bestValue = 0;

        private Stat bestStat;
        
        
        // Tooltip
        public override TooltipClientInterfaces.ImportanceString[] GetComputationDetailsTooltipTexts()
        {
            StringBuilder descriptionSb = new StringBuilder();
            descriptionSb.AppendFormat("<sprite name=\"{0}\">", Id).AppendDblSpace();
            // The total is printed with default float formatting in a fixed colour, unlike the
            // rounded average in the value line.
            descriptionSb.AppendFormatLocalised("Stat_AverageCarac_TotalValue", string.Format("<color=#{0}>", "603E2C") + GetFinalValue().ToString() + "</color>");
            
            return new TooltipClientInterfaces.ImportanceString[] { descriptionSb.ToImportanceString(0) };
        }
    }
}
