/*
 * Reports whether at least a configured number of the town view's encounter spawns are displayed.
 * It listens to the static display-change event of every encounter spawn. It re-evaluates and
 * publishes only when a spawn becomes displayed, so a spawn being hidden notifies no one.
 */
using TPLib;
using Kingdom.Run.Town;
using UnityEngine;

namespace Kingdom.Run.Tutorial.TutorialCondition
{
    public class TutorialEncounterDisplayedNbCondition : TutorialConditionWithListener
    {
        [SerializeField] private int minimumEncounterNb = 1;

        public override void AddListener()
        {
            EncounterSpawn.OnEncounterSpawnDisplayChanged += CheckEncounterSpawned;
        }

        public override bool IsConditionMet()
        {
            int encounterReady = 0;
            // An empty spawn array returns false, even when the minimum is 0 or below.
            if (TPSingleton<TownView>.Instance.EncounterSpawner.EncounterSpawn.Length == 0)
            {
                return false;
            }
            
            EncounterSpawn encounterSpawn;
            for (int i = 0; i < TPSingleton<TownView>.Instance.EncounterSpawner.EncounterSpawn.Length; i++)
            {
                encounterSpawn = TPSingleton<TownView>.Instance.EncounterSpawner.EncounterSpawn[i];
                // Null entries are skipped rather than counted. For example, spawns [shown, null,
                // hidden, shown] give 2, which meets the default minimum of 1.
                if (encounterSpawn != null && encounterSpawn.IsDisplayed)
                {
                    encounterReady++;
                }
            }
            
            if (minimumEncounterNb <= encounterReady)
            {
                return true;
            }
            
            return false;
        }

        public override void RemoveListener()
        {
            EncounterSpawn.OnEncounterSpawnDisplayChanged -= CheckEncounterSpawned;
        }
        
        protected void CheckEncounterSpawned(EncounterSpawn encounterSpawn)
        {
            if (encounterSpawn.IsDisplayed)
            {
                TriggerOnConditionMetChanged(IsConditionMet());
            }
        }
    }
}
