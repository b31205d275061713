/*
 * Counts living villagers who are adults and not in a married couple. It is met when that count
 * reaches the configured minimum.
 */
using TPLib;
using Kingdom.Run.Town;
using UnityEngine;

namespace Kingdom.Run.Tutorial.TutorialCondition
{
    public class TutorialSingleVillagerNbCondition : TutorialCondition
    {
        [SerializeField] private int minimumSingleVillagersNb = 1;
        
        public override bool IsConditionMet()
        {
            int villagerAdult = 0;
            for (int i = 0; i < TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count; i++)
            {
                // Both checks must hold. For example, four villagers, one married adult, one child
                // and two single adults, give 2, which meets a minimum of 2.
                if (!TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i].Family.MarriedCouple.IsMarried()
                    && TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i].Identity.PhysicalIdentity.PhysicalAging.IsAnAdult)
                {
                    villagerAdult++;
                }
            }
            if (minimumSingleVillagersNb <= villagerAdult)
            {
                return true;
            }
            return false;
        }
    }
}
