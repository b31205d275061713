/*
 * Holds the gallery's tuning values in an asset (slide duration, prestige bar size and text
 * colours) and the table that converts town prestige into meta money. GetGainedMetaMoneyValue
 * reads the current prestige resource from TownManager, walks the whole table and raises
 * OnPrestigeThresholdReached for each threshold that is met.
 */
using Kingdom.Run;
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using System;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.MetaUnlock
{
    [CreateAssetMenu(fileName = "MetaUnlockSettings Settings", menuName = "Kingdom/MetaUnlock/New MetaUnlockSettings Settings", order = 0)]
    public class MetaUnlockSettings : SerializedScriptableObject
    {
        [SerializeField] private RewardThreshold[] rewardThreshold;
        [SerializeField] private float tweenPortraitMovementSpeed = 0.3f;
        [SerializeField] private int maxPrestigeBar;
        [SerializeField] private Color colorTextNormal;
        [SerializeField] private Color colorTextInvalid;

        public Color ColorTextNormal => colorTextNormal;
        public Color ColorTextInvalid => colorTextInvalid;
        public float TweenPortraitMovementSpeed => tweenPortraitMovementSpeed;
        public int MaxPrestigeBar => maxPrestigeBar;

        public int GetPrestigeValue(int index)
        {
            // The table is indexed directly, so index must lie within its range; the same holds
            // for GetMetaMoneyValue.
            return rewardThreshold[index].PrestigeNeeded;
        }

        public int GetMetaMoneyValue(int index)
        {
            return rewardThreshold[index].MetaMoneyGained;
        }

        public int GetGainedMetaMoneyValue() 
        {
            int metaMoneyGained = 0;
            int prestige = TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(Constants.PrestigeName).CurrentValue;

            // Each met threshold overwrites the result and fires the event, so the returned amount
            // is that of the last met entry in array order, not a sum. With thresholds 10→5 and
            // 20→12, prestige 25 fires indices 0 and 1 and returns 12. Prestige 15 returns 5, and
            // prestige 5 returns 0 with no event.
            for (int i = 0; i < rewardThreshold.Length; i++)
            {
                if (prestige >= rewardThreshold[i].PrestigeNeeded)
                {
                    metaMoneyGained = rewardThreshold[i].MetaMoneyGained;
                    OnPrestigeThresholdReached?.Invoke(i);
                }
            }

            return metaMoneyGained;
        }

        public static class Constants
        {
            public const string PrestigeName = "Prestige";
        }

        /// <summary>
        /// The event starts with an empty handler, so it is not null even before anyone subscribes.
        /// </summary>
        public event Action<int> OnPrestigeThresholdReached = (int a) => { };
    }

    /// <summary>
    /// One row of the prestige table: the prestige needed to reach it and the meta money it grants.
    /// </summary>
    public class RewardThreshold
    {
        [SerializeField] private int prestigeNeeded;
        [SerializeField] private int metaMoneyGained;

        public int PrestigeNeeded => prestigeNeeded;
        public int MetaMoneyGained => metaMoneyGained;
    }
}
