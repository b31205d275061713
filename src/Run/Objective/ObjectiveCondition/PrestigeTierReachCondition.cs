/*
 * Tracks the prestige tier reported by the meta unlock settings and counts the condition as met
 * when the latest reported tier equals the configured target tier; each threshold event stores the
 * tier and triggers a re-evaluation through UpdateConditionProgress.
 */
using Kingdom.Application.Generic;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    /// <summary>
    /// This <see cref="ObjectiveCondition"/> checks if a certain tier of Prestige has been reached.
    /// </summary>
    public class PrestigeTierReachCondition : ObjectiveCondition
    {
        [UnityEngine.SerializeField]
        private int targettedPrestigeTier = default;
        public int ReachedTier { get; set; }

        protected override bool CheckConditionMet()
        {
            // Uses equality, not >=: if events report tier 2 and then tier 4 while the target is
            // 3, the condition never matches.
            return this.ReachedTier == this.targettedPrestigeTier;
        }

        protected override void RegisterEvents()
        {
            SettingsLinker.Instance.MetaUnlockSettings.OnPrestigeThresholdReached += PrestigeThresholdReached;
        }

        protected override void UnregisterEvents()
        {
            SettingsLinker.Instance.MetaUnlockSettings.OnPrestigeThresholdReached -= PrestigeThresholdReached;
        }

        private void PrestigeThresholdReached(int tier)
        {
            if (this.IsConditionMet)
                return;

            this.ReachedTier = tier;
            this.UpdateConditionProgress();
        }
    }
}
