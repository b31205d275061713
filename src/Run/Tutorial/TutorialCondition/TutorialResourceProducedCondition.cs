/*
 * Compares whether the town's copy of the configured resource is produced against the configured
 * isProduced flag. This lets one class express both "is produced" and "is not produced".
 */
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Tutorial.TutorialCondition
{
    public class TutorialResourceProducedCondition : TutorialCondition
    {
        [SerializeField] private Kingdom.Run.Resource.Resource targetedResource;
        [SerializeField] private bool isProduced;

        public override bool IsConditionMet()
        {
            if (!TPSingleton<TownManager>.Exist()
                || TPSingleton<TownManager>.Instance.ResourcesOwner == null)
            {
                // With no town manager or resources owner, the result is false whatever isProduced
                // says.
                return false;
            }
            Kingdom.Run.Resource.Resource resouce = TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(this.targetedResource.Id);
            // A resource the owner cannot find also yields false, even when isProduced is false.
            return resouce != null && resouce.IsProduced == isProduced;
        }
    }
}
