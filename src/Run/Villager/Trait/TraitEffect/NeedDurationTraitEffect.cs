/*
 * Trait effect describing a change, in days, to how long a citizen's need for one resource lasts.
 * Its description combines the localized resource name with daysAmount shown as a bonus, and Copy
 * carries over both the need and the day count.
 */
using System;
using Framework;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Run.Stat;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
    [Serializable]
    public class NeedDurationTraitEffect : TraitEffect
    {
        [SerializeField]
        private Kingdom.Run.Villager.Citizen.Need.Need affectedNeed;
        
        [SerializeField]
        private int daysAmount = 5;
        
        /// <summary>
        /// daysAmount goes through ShowAsBonus before formatting, and the base duration suffix is
        /// appended last.
        /// </summary>
        public override string EffectDescLocalised =>
                Localizer.Format(EffectDescLocaKey, Localizer.Get(affectedNeed.ResourceNeeded.NameLocaKey),
                    daysAmount.ShowAsBonus()) +
                base.EffectDescLocalised;

        public override string Id => Constants.Id;
        
        /// <summary>
        /// Reporting true lets base DisableEffect route instant effects to DisableInstantEffect and
        /// clear IsEffectActive.
        /// </summary>
        protected override bool CanDisableInstantEffect => true;

        public override void Copy(Kingdom.Run.Villager.Trait.TraitEffect.TraitEffect traitEffectToCopy)
        {
            // The argument must be a NeedDurationTraitEffect, or the as-cast yields null and the
            // copy throws.
            var traitToCopy = traitEffectToCopy as NeedDurationTraitEffect;
            base.Copy(traitToCopy);
            affectedNeed = traitToCopy.affectedNeed;
            daysAmount = traitToCopy.daysAmount;
        }

        public override TraitEffect CreateInstance()
        {
            return new NeedDurationTraitEffect();
        }

        public override void TriggerEffect()
        {
            
        }

        protected override void DisableInstantEffect()
        {
            
        }
        
        public static class Constants
        {
            public const string Id = "NeedDuration";
        }
    }
}
