/*
 * Event condition that counts living villagers matching every configured profiling and compares
 * that count with profilePopulationCount. The comparison is either strictly less or
 * equal-or-higher, depending on inferior. When the condition fails, it logs a warning through the
 * town's event owner.
 */
using Sirenix.Serialization;
using Sirenix.Utilities;
using System;
using TPLib;
using TPLib.Log;
using UnityEngine;


#pragma warning disable 0414
#pragma warning disable 0169

using Sirenix.OdinInspector;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Profiling;

namespace Kingdom.Run.TownEvent.EventCondition
{
    [System.Serializable]
    public class VillagersProfileEventCondition : EventCondition
    {
        [SerializeReference]
        [SerializeField] private Profiling[] profilings;

        [SerializeField, Tooltip("If true is it strictly less than Population Count or if false higher or equal to Population Count.")] 
        private bool inferior;
        [SerializeField, Range(0, 300)] 
        private int profilePopulationCount = 1;


        public override void Copy(EventCondition conditionToCopy)
        {
            VillagersProfileEventCondition newVillagersProfileEventCondition = conditionToCopy as VillagersProfileEventCondition;
            // The array reference is shared, not cloned, so both conditions use the same
            // profilings.
            this.profilings = newVillagersProfileEventCondition.profilings;
            this.inferior = newVillagersProfileEventCondition.inferior;
            this.profilePopulationCount = newVillagersProfileEventCondition.profilePopulationCount;
        }

        public override EventCondition CreateInstance()
        {
            return new VillagersProfileEventCondition();
        }

        public override void Init()
        {
        }

        public override bool IsConditionMet()
        {
            int currentVillagerCount = 0;
            bool hasAllProfiles = true;

            // Each villager starts as a match and is dropped at the first profiling it lacks.
            for (int i = 0; i < TownManager.Instance.VillagerOwner.LivingVillagers.Count; i++)
            {
                hasAllProfiles = true;

                // With no profilings, every living villager counts.
                if (profilings.IsNullOrEmpty() == false)
                {
                    for (int j = 0; j < profilings.Length; j++)
                    {
                        if (profilings[j].HasCharacteristic(TownManager.Instance.VillagerOwner.LivingVillagers[i]) == false)
                        {
                            hasAllProfiles = false;
                            break;
                        }
                    }
                }

                if (hasAllProfiles == true)
                {
                    currentVillagerCount++;
                }
            }

            // With 3 matches against a count of 1, the condition is met when inferior is false and
            // not met when it is true.
            bool result = inferior
                ? currentVillagerCount < profilePopulationCount
                : currentVillagerCount >= profilePopulationCount;

            if (result == false)
            {
                TownManager.Instance.EventOwner.Log($"VillagersProfileEventCondition is not met because we need the target profile population to be {(inferior ? "less" : "equal or higher")} than {profilePopulationCount}.", CLogLevel.Warning);
            }

            return result;
        }

    }
}
