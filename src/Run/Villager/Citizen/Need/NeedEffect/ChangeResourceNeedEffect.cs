/*
 * Need effect that moves a town resource by a fixed signed amount when triggered. It can also
 * register that amount as this need's entry in the resource's Needs production.
 */
using System;
using Framework;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using static Kingdom.Run.Resource.ResourceProduction;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Citizen.Need.NeedEffect {

    [Serializable]
    public class ChangeResourceNeedEffect : NeedEffect {

        [SerializeField] private Resource.Resource targetResource;
        /// <summary>
        /// The value is an integer despite the float Range bounds; its sign picks between gaining
        /// and spending.
        /// </summary>
        [SerializeField, Range(-10f, 10f)] private int resourceChangeValue = 1;

        public override string EffectDescLocalised => Localizer.Format(EffectDescLocaKey, new[] { Localizer.Get(targetResource.NameLocaKey), resourceChangeValue.ShowAsBonus(true) });
        public override string Id { get { return Constants.Id; } }
        public int ResourceChangeValue { get { return resourceChangeValue; } }

        public override void TriggerEffect(Villager owner) {
            // Positive values add to the stock, and negative ones spend the magnitude, so -3 calls
            // UseResource with 3; zero does nothing.
            if (resourceChangeValue > 0) TownManager.Instance.ResourcesOwner.IncreaseResource(targetResource.Id, resourceChangeValue);
            else if(resourceChangeValue < 0) TownManager.Instance.ResourcesOwner.UseResource(targetResource.Id, -resourceChangeValue);

        }

        public override void TryChangeProduction(QuantifiedNeed need, bool addValue) {
            // The QuantifiedNeed is the key of the production entry: addValue true registers
            // resourceChangeValue, and false sets the entry to 0.
            TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(targetResource.Id)
                .ChangeProduction(need,
                    ResourceProductionType.Needs, 
                    addValue ? resourceChangeValue : 0);
        }

        // CODE GENERATION

        public class Constants {
            public const string Id = "ChangeResource";
        }
    }
}
