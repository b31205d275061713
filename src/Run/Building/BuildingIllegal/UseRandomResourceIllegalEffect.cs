/*
 * Illegal building effect that picks one entry at random from the configured ResourceAmount list
 * and has the town's resources owner use that amount of that resource.
 */
using System;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using TPLib.Localization;

namespace Kingdom.Run.Building.BuildingIllegal
{
    [Serializable]
    public class UseRandomResourceIllegalEffect : BuildingIllegalEffect
    {
        [SerializeField] ResourceAmount[] resourceRandomList;
        
        /// <summary>
        /// The description takes no arguments because the resource is only chosen when the effect
        /// triggers.
        /// </summary>
        public override string DescriptionLoca => Localizer.Get(DescriptionKey);

        public override void Init() { }

        public override void TriggerEffect()
        {
            ResourceAmount resourceAmount = resourceRandomList.RandomElement();
            TownManager.Instance.BuildingOwner.Log($"UseRandomResourceIllegalEffect triggered, use {resourceAmount.Amount} {resourceAmount.Resource.Id}.");
            TownManager.Instance.ResourcesOwner.UseResource(resourceAmount.Resource.Id, resourceAmount.Amount);
        }
    }
}
