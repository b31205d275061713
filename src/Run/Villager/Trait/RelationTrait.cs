/*
 * Holds a trait tied to a pair of villagers. Its Id appends the villager id and the other villager
 * id to the base id, so one relation asset yields a distinct id for each ordered pair, while
 * BaseId keeps the asset's own id. The pair is set by the two-argument Init and carried over by
 * Copy. The save data stores BaseId as TraitId plus both villager ids, and Deserialize restores
 * them after the base.
 */
using Kingdom.Run.Villager.Trait.TraitEffect;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait
{
    [CreateAssetMenu(fileName = "Relation Trait 01", menuName = "Kingdom/Trait/Relation Trait", order = 0)]
    public class RelationTrait : Trait
    {
        #region Properies
        /// <summary>
        /// Example: a base id "Friend" with villagers "V1" and "V2" gives "FriendV1V2". Swapping
        /// the two villagers gives "FriendV2V1", so the order of the pair matters.
        /// </summary>
        public override string Id => base.Id + VillagerId + OtherVillagerId;
        public string BaseId => base.Id;

        public string VillagerId { get; set; }
        public string OtherVillagerId { get; set; }
        public override Trait NewInstance => ScriptableObject.CreateInstance<RelationTrait>();
        #endregion

        #region Methods
        public override void Copy(Trait traitToCopy)
        {
            base.Copy(traitToCopy);

            RelationTrait relationTrait = traitToCopy as RelationTrait;

            VillagerId = relationTrait.VillagerId;
            OtherVillagerId = relationTrait.OtherVillagerId;
        }

        /// <summary>
        /// This overload only sets the pair and does not call the base Init.
        /// </summary>
        public void Init(string villagerId, string otherVillagerId)
        {
            VillagerId = villagerId;
            OtherVillagerId = otherVillagerId;
        }
        #endregion

        #region Override
        public override Framework.Save.ISerializedData Serialize()
        {
            TraitEffect.TraitEffect.TraitEffectSerialized[] traitEffects = TraitEffects != null ? new TraitEffect.TraitEffect.TraitEffectSerialized[TraitEffects.Length] : null;

            if (TraitEffects != null)
            {
                for (int i = 0; i < TraitEffects.Length; i++)
                {
                    TraitEffect.TraitEffect.TraitEffectSerialized t = TraitEffects[i].Serialize() as TraitEffect.TraitEffect.TraitEffectSerialized;

                    traitEffects[i] = t;
                }
            }


            // Stores the unsuffixed base id. Once Deserialize restores the two villager ids, Id
            // again returns the base id with the pair appended.
            RelationTraitSerialized trait = new RelationTraitSerialized()
            {
                VillagerId = VillagerId,
                OtherVillagerId = OtherVillagerId,

                HasBeenLearned = HasBeenLearned,
                RemainingDays = RemainingDays,
                TraitEffectsSerialized = traitEffects,

                TraitId = BaseId
            };

            return trait;
        }

        /// <summary>
        /// Unlike the other traits here, this class overrides Deserialize rather than
        /// DeserializeContent, and restores the pair after the base has run.
        /// </summary>
        public override void Deserialize(Framework.Save.ISerializedData serializedData)
        {
            base.Deserialize(serializedData);

            RelationTraitSerialized trait = serializedData as RelationTraitSerialized;

            VillagerId = trait.VillagerId;
            OtherVillagerId = trait.OtherVillagerId;
        }
        #endregion

        #region Serialize

        public class RelationTraitSerialized : TraitSerialized
        {
            public string VillagerId { get; set; }
            public string OtherVillagerId { get; set; }

            public override Trait CreateInstance()
            {
                return CreateInstance<RelationTrait>();
            }
        }

        #endregion
    }
}
