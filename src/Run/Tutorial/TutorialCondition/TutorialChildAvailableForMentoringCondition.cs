/*
 * Reports whether any living villager's age step lies between Child and Adult, inclusive. It
 * listens for villagers changing age step. When the villager that changed falls in that range, it
 * publishes true to subscribers without rescanning the town.
 */
using TPLib;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Identity;

namespace Kingdom.Run.Tutorial.TutorialCondition
{
    public class TutorialChildAvailableForMentoringCondition : TutorialConditionWithListener
    {
        public override void AddListener()
        {
            PhysicalAging.OnVillagerAgeStepChanged += CheckVillagerAgeStepChanged;
        }

        public override bool IsConditionMet()
        {
            // Returns true at the first villager in range; an empty villager list gives false.
            for (int i = 0; i < TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count; i++)
            {
                if (IsVillagerMentorable(TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i]))
                {
                    return true;
                }
            }
            return false;
        }

        public override void RemoveListener()
        {
            PhysicalAging.OnVillagerAgeStepChanged -= CheckVillagerAgeStepChanged;
        }

        protected void CheckVillagerAgeStepChanged(Villager.Villager villager, AgeStepId newAgeStepId)
        {
            // A villager leaving the range publishes nothing, so subscribers only hear of the
            // condition becoming true.
            if (IsVillagerMentorable(villager))
            {
                TriggerOnConditionMetChanged(true);
            }
        }

        protected bool IsVillagerMentorable(Villager.Villager villager)
        {
            // The range is inclusive on the enum's values, so any step declared between Child and
            // Adult also qualifies.
            return villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId >= AgeStepId.Child 
                && villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId <= AgeStepId.Adult;
        }
    }
}
