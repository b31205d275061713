/*
 * Birth effect for an ExpectBabyTrait. When triggered, it finds the partner recorded on that trait
 * among all known villagers, registers a new child for the pair through Family.WelcomeNewChild,
 * and gives both parents the young parent trait. Init hides the owning trait's day duration.
 */
using System;
using Kingdom.Run.Family;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
    [System.Serializable]
    public class ProcreateTraitEffect : TraitEffect
    {
        [SerializeField]
        private Kingdom.Run.Villager.Trait.Trait youngParentTrait;
        
        /// <summary>
        /// Only the remaining days are formatted, without the base duration suffix, and a null
        /// result becomes an empty string.
        /// </summary>
        public override string EffectDescLocalised => TPLib.Localization.Localizer.Format(EffectDescLocaKey, RemainingDays) ?? "";

        public override string Id => Constants.Id;

        /// <summary>
        /// An instant Procreate effect stays marked active after DisableEffect, so the birth is not
        /// undone and a later EnableEffect does nothing.
        /// </summary>
        protected override bool CanDisableInstantEffect => false;

        /// <summary>
        /// Null when the owning trait is not an ExpectBabyTrait, in which case TriggerEffect throws
        /// on PartnerId.
        /// </summary>
        private Kingdom.Run.Villager.Trait.ExpectBabyTrait ExpectBabyTrait => Trait as Kingdom.Run.Villager.Trait.ExpectBabyTrait;


        public override void Copy(Kingdom.Run.Villager.Trait.TraitEffect.TraitEffect traitEffectToCopy)
        {
            var traitToCopy = traitEffectToCopy as ProcreateTraitEffect;
            base.Copy(traitToCopy);
            youngParentTrait = traitToCopy.youngParentTrait;
        }

        public override TraitEffect CreateInstance()
        {
            return new ProcreateTraitEffect();
        }

        public override void Init()
        {
            base.Init();
            // Stops TraitDescriptionDisplay from adding a duration line for the owning trait.
            Trait.CanDisplayDaysDuration = false;
        }

        public override void TriggerEffect()
        {
            // An empty PartnerId skips the search entirely. Otherwise the father is looked up by
            // id in VillagersHistory.
            var father = ExpectBabyTrait.PartnerId != string.Empty
                    ? TPSingleton<TownManager>.Instance.VillagerOwner.VillagersHistory.Find(villager => villager.Id == ExpectBabyTrait.PartnerId)
                    : null;

            // With no father, the method only logs a warning through the traits owner, and no
            // child or trait is added.
            if (father == null)
            {
                Trait.TraitsOwner.LogWarning(
                "Can't find any father for the new child of " + Trait.TraitsOwner.Villager.Id +
                        ". Was the trait force added?");

                return;
            }
            
            Family.Family.WelcomeNewChild(Trait.TraitsOwner.Villager, father, false);

            // Each parent gets youngParentTrait only if they lack it, so repeated births never add
            // it twice.
            if (!Trait.TraitsOwner.HasTrait(youngParentTrait.Id))
            {
                Trait.TraitsOwner.AddTraits(new[] { youngParentTrait });
            }

            if (father != null && !father.TraitsOwner.HasTrait(youngParentTrait.Id))
            {
                father.TraitsOwner.AddTraits(new[] { youngParentTrait});
            }
        }
    }

    /// <summary>
    /// Declared at namespace level, so ProcreateTraitEffect.Id resolves here, while effects with
    /// their own nested Constants class shadow it.
    /// </summary>
    public class Constants
    {
        public const string Id = "Procreate";
    }

}
