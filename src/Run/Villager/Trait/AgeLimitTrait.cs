/*
 * Holds a trait that can only be added while the villager's current age step is below a configured
 * limit, and that removes itself once the villager's age step reaches or passes that limit. Init
 * subscribes a handler to the owner's age-step-changed event and RefreshOnRemoved unsubscribes it,
 * so Init needs TraitsOwner and its villager to be set already. Copy carries the limit over to a
 * fresh instance made through NewInstance. The saved data holds the base trait fields and effects;
 * the limit is not part of it.
 */
using Framework.Save;
using Kingdom.Application;
using Kingdom.Application.Generic;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Trait.TraitEffect;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait
{
    [CreateAssetMenu(fileName = "Age Limit Trait 01", menuName = "Kingdom/Trait/Age Limit Trait", order = 0)]
    public class AgeLimitTrait : Trait
    {
        #region Fields
        [SerializeField]
        private AgeStepId ageLimit;
        #endregion

        #region Properies
        public override Trait NewInstance => CreateInstance<AgeLimitTrait>();

        #endregion

        #region Methods
        /// <summary>
        /// The bound is strict: with a limit at step 3, a villager at step 2 qualifies but one
        /// already at step 3 does not.
        /// </summary>
        public override bool CanBeAdded(Villager villager)
        {
            return villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId < ageLimit;
        }

        public override void Copy(Trait traitToCopy)
        {
            base.Copy(traitToCopy);

            AgeLimitTrait ageLimitTrait = traitToCopy as AgeLimitTrait;

            ageLimit = ageLimitTrait.ageLimit;
        }

        public override void Init(bool generatedAtStart = false)
        {
            base.Init(generatedAtStart);

            TraitsOwner.Villager.Identity.PhysicalIdentity.PhysicalAging.OnAgeStepChanged += CheckAgeStepChanged;
        }

        public override void RefreshOnRemoved()
        {
            base.RefreshOnRemoved();

            RemoveAgeStepChangeListener();
        }

        /// <summary>
        /// Uses the same bound as CanBeAdded, so the trait leaves exactly when the villager reaches
        /// a step it could no longer be added at. The HasTrait check keeps RemoveTrait from running
        /// when the owner no longer holds this id.
        /// </summary>
        protected void CheckAgeStepChanged(AgeStepId newAgeStep)
        {
            if(ageLimit <= newAgeStep)
            {
                if(TraitsOwner.HasTrait(Id))
                {
                    TraitsOwner.RemoveTrait(Id);
                }
            }
        }

        /// <summary>
        /// The null checks let this run even when the owner or its villager is already gone, in
        /// which case nothing is unsubscribed.
        /// </summary>
        protected void RemoveAgeStepChangeListener()
        {
            if(TraitsOwner != null && TraitsOwner.Villager != null)
            {
                TraitsOwner.Villager.Identity.PhysicalIdentity.PhysicalAging.OnAgeStepChanged -= CheckAgeStepChanged;
            }
        }

        #endregion

        #region Override
        /// <summary>
        /// The effect array has the same length as TraitEffects, or is null when there are none;
        /// each entry is the effect's own save data cast to the base effect save type.
        /// </summary>
        public override ISerializedData Serialize()
        {
            TraitEffect.TraitEffect.TraitEffectSerialized[] traitEffects = TraitEffects != null ? new TraitEffect.TraitEffect.TraitEffectSerialized[TraitEffects.Length] : null;

            if(TraitEffects != null)
            {
                for (int i = 0; i < TraitEffects.Length; i++)
                {
                    TraitEffect.TraitEffect.TraitEffectSerialized t = TraitEffects[i].Serialize() as TraitEffect.TraitEffect.TraitEffectSerialized;

                    traitEffects[i] = t;
                }
            }


            AgeLimitTraitSerialized trait = new AgeLimitTraitSerialized()
            {
                HasBeenLearned = HasBeenLearned,
                RemainingDays = RemainingDays,
                TraitEffectsSerialized = traitEffects,

                TraitId = Id
            };

            return trait;
        }
        #endregion

        #region Serialize

        /// <summary>
        /// Loading uses this type to build an empty AgeLimitTrait before its content is filled in.
        /// </summary>
        public class AgeLimitTraitSerialized : TraitSerialized
        {
            public override Trait CreateInstance()
            {
                return CreateInstance<AgeLimitTrait>();
            }
        }

        #endregion
    }
}
