/*
 * Service effect that, each time it fires, rolls against a chance and on success gives one trait
 * to one randomly picked living villager who can accept it. TriggerEffect does the roll, filters
 * villagers through CanAddTrait, shuffles them and takes the first, and can attach a trait source
 * built from a template. The trait, chance and template reach each instance from its template
 * through Copy; only RemainingDays is saved.
 */
using System;
using System.Collections.Generic;
using Framework.Save;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.TraitSource;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Service.ServiceEffect
{
    [Serializable]
    public class RandomAddTraitServiceEffect : ServiceEffect, ISerializable
    {
        #region Fields

        /// <summary>
        /// Probability for each trigger, from 0 to 1; 0 never succeeds and 1 always does.
        /// </summary>
        [Range(0f, 1f)] [SerializeField] private float chancesToAdd = 0.1f;
        [SerializeField] private Trait traitToAdd;
        [SerializeField] private TraitSourceTemplate traitSourceTemplate;

        #endregion

        #region Properties

        public float ChancesToAdd => chancesToAdd;
        public Trait TraitToAdd => traitToAdd;

        /// <summary>
        /// Shows the chance as a whole percentage (0.1 becomes 10), then the trait's localized name
        /// (empty when there is no trait), then the period in days.
        /// </summary>
        public override string DescriptionLoca =>
            Localizer.Format(DescriptionKey, Mathf.RoundToInt(chancesToAdd * 100f), traitToAdd != null ? Localizer.Get(traitToAdd.NameLocaKey) : string.Empty, DaysPeriod);

        #endregion

        public override ServiceEffect CreateInstance()
        {
            // Returns an empty instance, which ServiceStep.Init fills with Copy right after.
            return new RandomAddTraitServiceEffect();
        }

        public override void Copy(ServiceEffect effectToCopy)
        {
            base.Copy(effectToCopy);

            RandomAddTraitServiceEffect randomAddTraitEffect = effectToCopy as RandomAddTraitServiceEffect;

            // The trait and the trait source template are shared by reference with the template
            // effect.
            traitToAdd = randomAddTraitEffect.traitToAdd;
            chancesToAdd = randomAddTraitEffect.chancesToAdd;
            traitSourceTemplate = randomAddTraitEffect.traitSourceTemplate;
        }

        public override void Init() { }

        public override void TriggerEffect()
        {
            TPSingleton<TownManager>.Instance.ServicesOwner.Log("Trying to trigger RandomAddTraitServiceEffect...");

            float roll = UnityEngine.Random.Range(0f, 1f);

            // Float Random.Range can return 1, so a chance of exactly 1 skips the test and always
            // passes. Otherwise the roll must be below the chance: 0.1 passes on 0.05 and fails on
            // 0.3.
            if (chancesToAdd != 1 && roll >= chancesToAdd)
            {
                TPSingleton<TownManager>.Instance.ServicesOwner.Log("Failed to trigger RandomAddTraitServiceEffect because random failed (" + roll + " >= " + chancesToAdd + ").");

                return;
            }

            List<Villager.Villager> targetableVillagers = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.FindAll(villager => villager.TraitsOwner.CanAddTrait(traitToAdd));

            if (targetableVillagers == null || targetableVillagers.Count == 0)
            {
                TPSingleton<TownManager>.Instance.ServicesOwner.Log("Failed to trigger RandomAddTraitServiceEffect because there is not any targetable villager to add trait " + traitToAdd.Id + ".");

                return;
            }

            // Stays null when there is no template or the template has no trait source; the trait
            // is then added without one.
            TraitSource traitSourceInstance = null;

            if (traitSourceTemplate != null && traitSourceTemplate.HasTraitSource)
                traitSourceInstance = traitSourceTemplate.GetTraitSourceInstance();

            // Shuffling and then taking the first entry picks the villager uniformly at random.
            TPHelpers.Shuffle(targetableVillagers);
            targetableVillagers[0].TraitsOwner.AddTraits(new[] {traitToAdd}, false, false, false, true, traitSourceInstance);

            TPSingleton<TownManager>.Instance.ServicesOwner.Log("Successfully trigger RandomAddTraitServiceEffect, add trait " + traitToAdd.Id + " to villager " +
                                                                targetableVillagers[0].Id + ".");
        }

        #region Save

        /// <summary>
        /// Adds nothing to the base record, because the effect's settings come back from its
        /// template rather than from the save.
        /// </summary>
        public class RandomAddTraitSerialized : ServiceEffectSerialized { }

        public override void Deserialize(ISerializedData serializedData)
        {
            base.Deserialize(serializedData);
        }

        public override ISerializedData Serialize()
        {
            return new RandomAddTraitSerialized
            {
                RemainingDays = RemainingDays
            };
        }

        #endregion
    }
}
