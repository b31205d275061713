/*
 * Holds a trait that stores a father's id and carries it through saving and loading, with no
 * behaviour beyond the base trait. Serialize writes FatherId along with the base fields and the
 * serialized effects. DeserializeContent restores the base content and then FatherId. The nested
 * save type recreates a PregnantTrait when data is loaded.
 */
using Kingdom.Run.Villager.Trait.TraitEffect;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait
{
    [CreateAssetMenu(fileName = "Pregnant Trait 01", menuName = "Kingdom/Trait/Pregnant Trait", order = 0)]
    public class PregnantTrait : Trait
    {
        #region Properies

        public override Trait NewInstance => CreateInstance<PregnantTrait>();
        /// <summary>
        /// The value stays an empty string until it is assigned or loaded.
        /// </summary>
        public string FatherId { get; set; } = string.Empty;

        #endregion

        #region Override
        public override Framework.Save.ISerializedData Serialize()
        {
            // The effect array mirrors TraitEffects one to one, or is null when there are none.
            TraitEffect.TraitEffect.TraitEffectSerialized[] traitEffects = TraitEffects != null ? new TraitEffect.TraitEffect.TraitEffectSerialized[TraitEffects.Length] : null;

            if (TraitEffects != null)
            {
                for (int i = 0; i < TraitEffects.Length; i++)
                {
                    TraitEffect.TraitEffect.TraitEffectSerialized t = TraitEffects[i].Serialize() as TraitEffect.TraitEffect.TraitEffectSerialized;

                    traitEffects[i] = t;
                }
            }


            PregnantTraitSerialized trait = new PregnantTraitSerialized()
            {
                FatherId = FatherId,

                HasBeenLearned = HasBeenLearned,
                RemainingDays = RemainingDays,
                TraitEffectsSerialized = traitEffects,

                TraitId = Id
            };

            return trait;
        }

        /// <summary>
        /// The base content is restored before FatherId is read from the same data.
        /// </summary>
        public override void DeserializeContent(Framework.Save.ISerializedData serializedData)
        {
            base.DeserializeContent(serializedData);

            PregnantTraitSerialized trait = serializedData as PregnantTraitSerialized;

            FatherId = trait.FatherId;
        }
        #endregion

        #region Serialize

        public class PregnantTraitSerialized : TraitSerialized
        {
            public string FatherId { get; set; }

            public override Trait CreateInstance()
            {
                return CreateInstance<PregnantTrait>();
            }
        }

        #endregion
    }
}
