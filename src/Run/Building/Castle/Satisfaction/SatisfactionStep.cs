/*
 * A single satisfaction step that holds its effects and forwards enable, init and remove calls to
 * each effect in array order, skipping a null array. ClassSatisfaction.Init sets ClassLinked and
 * StepIndex. EnableEffects and Init read both for their log lines, so both must be set before
 * either method is called.
 */
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Class;
using Sirenix.Serialization;
using System;

namespace Kingdom.Run.Building.Castle.Satisfaction
{
    [Serializable]
    public class SatisfactionStep
    {
        [OdinSerialize]
        SatisfactionEffect[] satisfactionEffects;

        public Class ClassLinked { get; set; }
        public SatisfactionEffect[] SatisfactionEffects => satisfactionEffects;
        /// <summary>
        /// Position of this step in ascending key order, set by ClassSatisfaction.Init.
        /// </summary>
        public int StepIndex { get; set; }

        public void EnableEffects()
        {
            TownManager.Instance.BuildingOwner.Log($"SatisfactionStep {ClassLinked.Id} step {StepIndex} enable its effect.");
            if (satisfactionEffects != null)
            {
                for (int i = 0; i < satisfactionEffects.Length; i++)
                {
                    satisfactionEffects[i].EnableEffect();
                }
            }
        }

        public void Init()
        {
            TownManager.Instance.BuildingOwner.Log($"SatisfactionStep {ClassLinked.Id} step {StepIndex} remove its effect.");
            if (satisfactionEffects != null)
            {
                for (int i = 0; i < satisfactionEffects.Length; i++)
                {
                    satisfactionEffects[i].Init();
                }
            }
        }

        /// <summary>
        /// Unlike EnableEffects and Init, this writes no log line.
        /// </summary>
        public void RemoveEffects()
        {
            if (satisfactionEffects != null)
            {
                for (int i = 0; i < satisfactionEffects.Length; i++)
                {
                    satisfactionEffects[i].RemoveEffect();
                }
            }
        }
    }
}
