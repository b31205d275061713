/*
 * Illegal building effect that uses a fixed, configured amount of one resource from the town each
 * time it triggers; its description shows the amount and the resource's localized name.
 */
using System;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using TPLib.Localization;

namespace Kingdom.Run.Building.BuildingIllegal {
    [Serializable]
    public class UseResourceIllegalEffect : BuildingIllegalEffect
    {
        [SerializeField] ResourceAmount resourceUsed;

        public override string DescriptionLoca => Localizer.Format(DescriptionKey, resourceUsed.Amount, Localizer.Get(resourceUsed.Resource.NameLocaKey));

        public override void Init() { }

        public override void TriggerEffect()
        {
            TownManager.Instance.BuildingOwner.Log($"UseResourceIllegalEffect triggered, use {resourceUsed.Amount} {resourceUsed.Resource.Id}.");
            TownManager.Instance.ResourcesOwner.UseResource(resourceUsed.Resource.Id, resourceUsed.Amount);
        }
    }
}
