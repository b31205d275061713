/*
 * Trait effect that consumes a resource from the town stock. An instant effect uses the amount
 * once when enabled, and a periodic one uses it every DaysPeriod days. While enabled, it also
 * registers its yearly consumption as a negative Traits production on the resource, but only once
 * that resource is produced. Until then, it waits on the resource's OnProducedChanged event. The
 * amount is adjusted by a local difficulty modifier and, where allowed, a global formula taken
 * from the resource's consumption modifier.
 */
using System;
using System.Text;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.RunSettings;
using static Kingdom.Run.Resource.ResourceProduction;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
    [Serializable]
    public class UseResourceTraitEffect : TraitEffect
    {
        [SerializeField]
        private Kingdom.Run.Resource.Resource targetResource;
        
        /// <summary>
        /// The range keeps the configured amount at 1 or more, so the described change is always a
        /// loss.
        /// </summary>
        [SerializeField, Range(1, 10000)]
        private int resourceAmount = 1;
        
        [SerializeField, Tooltip("Global modifier is located in Resource scriptable object")]
        private RunGlobalOrLocalDifficultyModifier difficultyModifier;
        
        public override string EffectDescLocalised => GetLoca();

        public override string Id => Constants.Id;
        /// <summary>
        /// The modified value is rounded to the nearest integer, with Mathf.RoundToInt taking the
        /// even neighbour on a tie, so 2.5 becomes 2. Without a local modifier, the raw amount is
        /// used.
        /// </summary>
        public int ResourceAmountWithModifier 
        {
            get
            {
                if (difficultyModifier != null)
                {
                    return Mathf.RoundToInt(difficultyModifier.GetModifiedValue(resourceAmount, GetGlobalDifficultyModifierFormula()));
                }

                return resourceAmount;
            }
        }
        /// <summary>
        /// Instant uses cannot be given back, so an instant effect stays marked active after
        /// DisableEffect.
        /// </summary>
        protected override bool CanDisableInstantEffect => false;

        public override void Copy(Kingdom.Run.Villager.Trait.TraitEffect.TraitEffect traitEffectToCopy)
        {
            // The argument must be a UseResourceTraitEffect, or the as-cast yields null and the
            // copy throws.
            var traitToCopy = traitEffectToCopy as UseResourceTraitEffect;
            base.Copy(traitToCopy);
            targetResource = traitToCopy.targetResource;
            resourceAmount = traitToCopy.resourceAmount;
            difficultyModifier = traitToCopy.difficultyModifier;
        }

        public override TraitEffect CreateInstance()
        {
            return new UseResourceTraitEffect();
        }

        // if resource not produced, we don't want a negative ResourceProduction to mess with effective turn
        public override void DisableEffect()
        {
            // The base call runs first so periodic triggering stops before the production entry is
            // changed.
            base.DisableEffect();
            // The handler is removed only when the resource is still unproduced, matching the
            // subscription EnableEffect makes in that state.
            if (!TPSingleton<TownManager>.Instance.ResourcesOwner.HasResourceProduced(targetResource.Id))
            {
                TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(targetResource.Id).OnProducedChanged -=
                        RefreshResourceProducedChange;
            }
            // int.MinValue goes straight to ChangeProduction for this producer under the Traits
            // type. It is the same value GetResourceProduction passes through unchanged.
            TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(targetResource.Id)
                   .ChangeProduction(this, ResourceProductionType.Traits, int.MinValue);
        }

        // if resource not produced, we don't want a negative ResourceProduction to mess with effective turn
        public override void EnableEffect()
        {
            // The base call triggers an instant use or starts the periodic countdown before
            // production is touched.
            base.EnableEffect();
            // For a resource that is not produced, the method only subscribes and defers the
            // negative production entry until it becomes produced.
            if (!TPSingleton<TownManager>.Instance.ResourcesOwner.HasResourceProduced(targetResource.Id))
            {
                TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(targetResource.Id).OnProducedChanged += RefreshResourceProducedChange;
                return;
            }
            // The entry is the yearly equivalent of the negated amount, for example 1 every 100
            // days is annualized through GetResourceProduction.
            TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(targetResource.Id).ChangeProduction(this, 
                ResourceProductionType.Traits, 
                GetResourceProduction(-ResourceAmountWithModifier));
        }

        public override void TriggerEffect()
        {
            // The modified amount is recomputed here, so a difficulty change between triggers
            // alters the amount used.
            TPSingleton<TownManager>.Instance.ResourcesOwner.UseResource(targetResource.Id, ResourceAmountWithModifier);
            TPSingleton<TownManager>.Instance.ResourcesOwner.Log($"UseResourceTraitEffect, {targetResource.Id}, amount: {ResourceAmountWithModifier} by trait: {Trait.Id}, villager: {Trait.TraitsOwner.Villager.Id}, inTown: {Trait.TraitsOwner.Villager.IsInTown}");
        }

        private void RefreshResourceProducedChange(bool state)
        {
            // Once the resource becomes produced, the handler unsubscribes itself, so the
            // production entry is registered once; an out-of-town villager keeps waiting.
            if (state && Trait.TraitsOwner.Villager.IsInTown) // state is about produced, because of using resource trait effect, cost == production
            {
                TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(targetResource.Id).OnProducedChanged -=
                        RefreshResourceProducedChange;
                TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(targetResource.Id).ChangeProduction(this, ResourceProductionType.Traits,
                    GetResourceProduction(-ResourceAmountWithModifier));
            }
        }

        private string GetLoca()
        {
            var sbResource = new StringBuilder();
            sbResource.AppendFormat("<size=80%><sprite name=\"{0}\"></size>", targetResource.Id)
               .AppendUnbreakableSpace();
            sbResource.AppendLocalised(targetResource.NameLocaKey);
            var sbNumber = new StringBuilder();
            // The minus sign is added here because ResourceAmountWithModifier is positive.
            sbNumber.Append("<style=\"Number\">").Append("-")
                    .Append(ResourceAmountWithModifier).Append("</style>");
            // Argument 0 is the resource sprite and name, and argument 1 is the styled negative
            // amount; the base duration suffix is appended last.
            return Localizer.Format(EffectDescLocaKey, sbResource.ToString(), sbNumber.ToString()) +
                   base.EffectDescLocalised;
        }

        private RunDifficultyModifierFormula GetGlobalDifficultyModifierFormula()
        {
            // Starts as null so that a missing targetResource leads to no global formula.
            RunDifficultyModifier resourceModifier = null;

            if (targetResource != null)
            {
                resourceModifier = targetResource.ConsumptionDifficultyModifier;
            }
            
            // Reads difficultyModifier without a null check; it is only reached from
            // ResourceAmountWithModifier once that field is known to be set.
            if (!difficultyModifier.DontApplyGlobalDifficultyModifier && resourceModifier != null && resourceModifier.HasActiveModifier)
            {
                return resourceModifier.GetDifficultyModifierFormula();
            }

            return null;
        }

        public static class Constants
        {
            public const string Id = "UseResource";
        }
    }
}
