/*
 * Trait effect that shifts a citizen's need amount for one resource by a fixed count.
 * TriggerEffect adds resourceAmount as a need bonus keyed by the need's resource id, and
 * DisableInstantEffect adds its negation, so a trigger followed by a disable nets zero. The
 * description shows the resource's sprite and localized name.
 */
using System;
using System.Text;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Run.Stat;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
    [Serializable]
    public class NeedAmountTraitEffect : TraitEffect
    {
        [SerializeField]
        private Kingdom.Run.Villager.Citizen.Need.Need affectedNeed;
        public Kingdom.Run.Villager.Citizen.Need.Need AffectedNeed => affectedNeed;

        public override string EffectDescLocalised => GetLoca();

        /// <summary>
        /// This raw amount is the value FullEffectDescLocalised appends after the description.
        /// </summary>
        public override string StylizedValue => resourceAmount.ToString();

        public override string Id => Constants.Id;
        
        public int ResourceAmount => resourceAmount;
        
        /// <summary>
        /// Lets base DisableEffect call DisableInstantEffect for instant effects, so the bonus can
        /// be withdrawn.
        /// </summary>
        protected override bool CanDisableInstantEffect => true;

        /// <summary>
        /// Makes Instant report true whatever the serialized instant flag holds.
        /// </summary>
        protected override bool ForceInstant => true;
        
        [SerializeField]
        private int resourceAmount = 5;

        public override void Copy(Kingdom.Run.Villager.Trait.TraitEffect.TraitEffect traitEffectToCopy)
        {
            // The argument must be a NeedAmountTraitEffect, or the as-cast yields null and the
            // copy throws.
            var traitToCopy = traitEffectToCopy as NeedAmountTraitEffect;
            base.Copy(traitToCopy);
            affectedNeed = traitToCopy.affectedNeed;
            resourceAmount = traitToCopy.resourceAmount;
        }

        public override TraitEffect CreateInstance()
        {
            return new NeedAmountTraitEffect();
        }

        public override void TriggerEffect()
        {
            Trait.TraitsOwner.Villager.Citizen.NeedOwner.AddNeedAmountBonus(affectedNeed.ResourceNeeded.Id,
                resourceAmount);
        }

        protected override void DisableInstantEffect()
        {
            // Passes the negated amount so the bonus added in TriggerEffect is removed: 5 added,
            // then -5.
            Trait.TraitsOwner.Villager.Citizen.NeedOwner.AddNeedAmountBonus(affectedNeed.ResourceNeeded.Id,
                -resourceAmount);
        }

        private string GetLoca()
        {
            var stringBuilder = new StringBuilder();
            // The sprite tag is named after the need's resource id and shrunk to 80%, followed by
            // an unbreakable space and the localized resource name. The builder's text becomes the
            // format argument.
            stringBuilder.AppendFormat("<size=80%><sprite name=\"{0}\"></size>", affectedNeed.ResourceNeeded.Id)
               .AppendUnbreakableSpace();
            stringBuilder.AppendLocalised(affectedNeed.ResourceNeeded.NameLocaKey);
            return Localizer.Format(EffectDescLocaKey, stringBuilder) + base.EffectDescLocalised;
        }
        
        public static class Constants
        {
            public const string Id = "NeedAmount";
        }
    }
}
