/*
 * Trait effect that adds a fixed, difficulty-adjusted amount to a town service while it is active.
 * TriggerEffect adds ServiceAmountWithModifier to the town's ServicesOwner, and
 * DisableInstantEffect subtracts it. Both credit the change to the Homeless trait's name for the
 * trait with Id "Homeless", and otherwise to the villager's current class, then log it through
 * ResourcesOwner. The local difficultyModifier can combine with a global formula taken from the
 * service's consumption or production modifier, depending on the amount's sign.
 */
using System;
using System.Text;
using Framework;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.RunSettings;
using Kingdom.Run.Stat;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
    [Serializable]
    public class ServiceAmountTraitEffect : TraitEffect
    {
        [SerializeField]
        private Kingdom.Run.Service.Service serviceRef;
        
        [SerializeField]
        private int serviceAmount = 2;
        
        /// <summary>
        /// When this is null, ServiceAmountWithModifier is the raw serviceAmount and no formula is
        /// looked up.
        /// </summary>
        [SerializeField, Tooltip("Global modifier is located in Service scriptable object")]
        private RunGlobalOrLocalDifficultyModifier difficultyModifier;
        
        public override string EffectDescLocalised => GetLoca();

        public override string Id => Constants.Id;
        
        /// <summary>
        /// Recomputed on every read from serviceAmount, the local modifier and the global formula,
        /// so the trigger and the disable each evaluate it afresh.
        /// </summary>
        public float ServiceAmountWithModifier
        {
            get
            {
                if (difficultyModifier != null)
                {
                    return difficultyModifier.GetModifiedValue(serviceAmount, GetGlobalDifficultyModifierFormula());
                }

                return serviceAmount;
            }
        }
        protected override bool CanDisableInstantEffect => true;

        public override void Copy(Kingdom.Run.Villager.Trait.TraitEffect.TraitEffect traitEffectToCopy)
        {
            var traitToCopy = traitEffectToCopy as ServiceAmountTraitEffect;
            base.Copy(traitToCopy);
            serviceRef = traitToCopy.serviceRef;
            serviceAmount = traitToCopy.serviceAmount;
            difficultyModifier = traitToCopy.difficultyModifier;
        }

        public override TraitEffect CreateInstance()
        {
            return new ServiceAmountTraitEffect();
        }

        public override void TriggerEffect()
        {
            // The Homeless trait credits the change to its own name instead of the villager's
            // class name.
            if (Trait.Id == "Homeless")
            {
                TPSingleton<TownManager>.Instance.ServicesOwner.ChangeServiceValue(serviceRef.Id, ServiceAmountWithModifier, TPSingleton<TownManager>.Instance.TraitItems.HomelessTrait.NameLocaKey);
            }
            else
            {
                // The source label is the villager's current class name key, so the villager must
                // have a CurrentClass.
                TPSingleton<TownManager>.Instance.ServicesOwner.ChangeServiceValue(serviceRef.Id, ServiceAmountWithModifier, Trait.TraitsOwner.Villager.ClassesOwner.CurrentClass.NameLocaKey);
            }
            // The log records the amount, the trait, the villager and whether it is in town, for
            // tracing service changes.
            TPSingleton<TownManager>.Instance.ResourcesOwner.Log($"ServiceAmountTraitEffect, TriggerEffect, service: {serviceRef.Id}, amount: {ServiceAmountWithModifier} by trait: {Trait.Id}, villager: {Trait.TraitsOwner.Villager.Id}, inTown: {Trait.TraitsOwner.Villager.IsInTown}");
        }

        protected override void DisableInstantEffect()
        {
            if (Trait.Id == "Homeless")
            {
                // Passes the negated amount so the value added in TriggerEffect is taken back
                // under the same source label.
                TPSingleton<TownManager>.Instance.ServicesOwner.ChangeServiceValue(serviceRef.Id, -ServiceAmountWithModifier, TPSingleton<TownManager>.Instance.TraitItems.HomelessTrait.NameLocaKey);
            }
            else
            {
                // The source label mirrors the one used in TriggerEffect for the same trait.
                TPSingleton<TownManager>.Instance.ServicesOwner.ChangeServiceValue(serviceRef.Id, -ServiceAmountWithModifier, Trait.TraitsOwner.Villager.ClassesOwner.CurrentClass.NameLocaKey);
            }
            TPSingleton<TownManager>.Instance.ResourcesOwner.Log($"ServiceAmountTraitEffect, DisableInstantEffect, service: {serviceRef.Id}, amount: {-ServiceAmountWithModifier} by trait: {Trait.Id}, villager: {Trait.TraitsOwner.Villager.Id}, inTown: {Trait.TraitsOwner.Villager.IsInTown}");
        }

        private string GetLoca()
        {
            var sb = new StringBuilder();
            // The sign picks the sprite: an amount of 2 selects "<serviceId> Positive", and an
            // amount of 0 or below selects "<serviceId> Negative".
            var spriteName = serviceRef.Id + " " + (ServiceAmountWithModifier > 0 ? "Positive" : "Negative");
            sb.AppendFormat("<sprite name=\"{0}\">", spriteName).AppendUnbreakableSpace();
            sb.AppendLocalised(serviceRef.NameLocaKey);
            // Argument 0 is the service sprite and name, and argument 1 is the modified amount
            // shown as a bonus in the Number style. The base duration suffix is appended last.
            return Localizer.Format(EffectDescLocaKey, sb.ToString(), $"<style=\"Number\">{string.Empty}{ServiceAmountWithModifier.ShowAsBonus()}</style>") + base.EffectDescLocalised;
        }

        /// <summary>
        /// Reads difficultyModifier without a null check, so callers must ensure it is set;
        /// ServiceAmountWithModifier only calls this when it is.
        /// </summary>
        public RunDifficultyModifierFormula GetGlobalDifficultyModifierFormula()
        {
            RunDifficultyModifier serviceModifier;

            // Negative amounts are treated as consumption and others as production, so an amount
            // of 0 uses the production modifier.
            if (serviceAmount < 0)
            {
                serviceModifier = serviceRef.ConsumptionDifficultyModifier;
            }
            else
            {
                serviceModifier = serviceRef.ProductionDifficultyModifier;
            }
            
            // A global formula is returned only when the local modifier allows it and the
            // service's modifier exists and is enabled; otherwise the result is null.
            if (!difficultyModifier.DontApplyGlobalDifficultyModifier && serviceModifier != null && serviceModifier.UseDifficultyModifier)
            {
                return serviceModifier.GetDifficultyModifierFormula();
            }

            return null;
        }

        public static class Constants
        {
            public const string Id = "ServiceAmount";
        }
    }
}
