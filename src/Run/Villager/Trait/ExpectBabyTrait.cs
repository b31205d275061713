/*
 * Holds a trait that stores a partner's id and, when its owning villager raises OnExiled, removes
 * the ExpectingBaby trait from that partner, using the trait set in the couple parenthood
 * settings. Init subscribes the handler to the owner's OnExiled event and RefreshOnRemoved
 * unsubscribes it. PartnerId is written into the save data and read back from it, alongside the
 * base trait fields and effects.
 */
using Kingdom.Application;
using Kingdom.Application.Generic;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Trait.TraitEffect;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait
{
    [CreateAssetMenu(fileName = "Expect Baby Trait 01", menuName = "Kingdom/Trait/Expect Baby Trait", order = 0)]
    public class ExpectBabyTrait : Trait
    {
        #region Properies

        public override Trait NewInstance => CreateInstance<ExpectBabyTrait>();
        public string PartnerId { get; set; } = string.Empty;

        #endregion

        #region Methods


        public override void Init(bool generatedAtStart = false)
        {
            base.Init(generatedAtStart);

            // OnExiled is the only event wired to this handler here.
            TraitsOwner.Villager.OnExiled += CheckDeathOrExile;
        }

        public override void RefreshOnRemoved()
        {
            base.RefreshOnRemoved();

            RemoveCheckDeathListener();
        }

        protected void CheckDeathOrExile()
        {
            // The partner is looked up in the villager history by id. When no villager matches,
            // the handler does nothing.
            Villager partner = TownManager.Instance.VillagerOwner.VillagersHistory.Find(aVillager => aVillager.Id == PartnerId);

            // The HasTrait check skips a partner that no longer carries the expecting-baby trait.
            if (partner != null && partner.TraitsOwner.HasTrait(TownManager.Instance.DatingOwner.CoupleParenthoodSettings.ExpectingBaby.Id))
            {
                partner.TraitsOwner.RemoveTrait(TownManager.Instance.DatingOwner.CoupleParenthoodSettings.ExpectingBaby.Id);

                TownManager.Instance.DatingOwner.Log($"Removing trait {TownManager.Instance.DatingOwner.CoupleParenthoodSettings.ExpectingBaby.Id} to {partner.Id} after the death / exile of {TraitsOwner.Villager.Id}");
            }
        }

        /// <summary>
        /// The null checks let this run even when the owner or its villager is already gone, in
        /// which case nothing is unsubscribed.
        /// </summary>
        protected void RemoveCheckDeathListener()
        {
            if(TraitsOwner != null && TraitsOwner.Villager != null)
            {
                TraitsOwner.Villager.OnExiled -= CheckDeathOrExile;
            }
        }

        #endregion

        #region Override
        /// <summary>
        /// Same layout as the base save data, with PartnerId added.
        /// </summary>
        public override Framework.Save.ISerializedData Serialize()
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


            ExpectBabyTraitSerialized trait = new ExpectBabyTraitSerialized()
            {
                PartnerId = PartnerId,

                HasBeenLearned = HasBeenLearned,
                RemainingDays = RemainingDays,
                TraitEffectsSerialized = traitEffects,

                TraitId = Id
            };

            return trait;
        }

        /// <summary>
        /// The base content is restored first and PartnerId after it, read from the same data cast
        /// to this trait's save type.
        /// </summary>
        public override void DeserializeContent(Framework.Save.ISerializedData serializedData)
        {
            base.DeserializeContent(serializedData);

            ExpectBabyTraitSerialized trait = serializedData as ExpectBabyTraitSerialized;

            PartnerId = trait.PartnerId;
        }

        #endregion

        #region Serialize

        /// <summary>
        /// Loading uses this type to build an empty ExpectBabyTrait before DeserializeContent fills
        /// in PartnerId.
        /// </summary>
        public class ExpectBabyTraitSerialized : TraitSerialized
        {
            public string PartnerId { get; set; }

            public override Trait CreateInstance()
            {
                return CreateInstance<ExpectBabyTrait>();
            }
        }

        #endregion
    }
}
