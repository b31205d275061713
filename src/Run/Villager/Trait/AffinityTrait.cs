/*
 * Defines a trait tied to one other villager by id. The trait's Id is the base trait id with the
 * villager id appended, so one owner can hold a separate instance per target villager. Init
 * removes an existing affinity trait found for the same villager id. Saving writes the base id and
 * the villager id as separate fields, and Deserialize reads the villager id back after the base
 * data.
 */
using Framework.Save;
using Kingdom.Run.Villager.Trait.TraitEffect;
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using TPLib;
using UnityEngine;
namespace Kingdom.Run.Villager.Trait
{
    [CreateAssetMenu(fileName = "Affinity Trait 01", menuName = "Kingdom/Trait/Affinity Trait", order = 0)]
    public class AffinityTrait : Trait
    {
        /// <summary>
        /// Example: a base id of "Affinity" with VillagerId "v12" gives "Affinityv12", while the
        /// save data keeps only the base part in TraitId.
        /// </summary>
        public override string Id => base.Id + this.VillagerId;
        /// <summary>
        /// Resolved on every access by scanning the town's villager history for a matching Id, so
        /// it follows the stored id instead of holding a reference.
        /// </summary>
        public Villager Villager => TPSingleton<Town.TownManager>.Instance.VillagerOwner.VillagersHistory.Find(villager => villager.Id == this.VillagerId);
        public string VillagerId { get; set; }
        public override Trait NewInstance { get => ScriptableObject.CreateInstance<AffinityTrait>(); }

        public override void Copy(Trait traitToCopy)
        {
            base.Copy(traitToCopy);
            AffinityTrait traitToUse = traitToCopy as AffinityTrait;
            // The copied trait is expected to be an AffinityTrait; only the villager id is added
            // on top of what the base copy transfers.
            this.VillagerId = traitToUse.VillagerId;
        }
        public override void Init(bool generatedAtStart = false)
        {
            base.Init(generatedAtStart);
            if (this.VillagerId != null)
            {
                List<string> traitIdList = new List<string>(this.TraitsOwner.Traits.Keys);
                // Matching is by substring: the first key whose text contains the villager id is
                // taken, and that entry is removed only if it is itself an AffinityTrait.
                string traitKey = traitIdList.Find(traitId => traitId.Contains(this.VillagerId));
                if (traitKey != null && this.TraitsOwner.Traits[traitKey] is AffinityTrait)
                {
                    this.TraitsOwner.RemoveTrait(traitKey, true, null);
                }
            }
        }
        #region save
        public override ISerializedData Serialize()
        {
            TraitEffect.TraitEffect.TraitEffectSerialized[] traitEffectSerializedData =
                this.TraitEffects != null ?
                new TraitEffect.TraitEffect.TraitEffectSerialized[this.TraitEffects.Length] :
                null;
            if (this.TraitEffects != null)
            {
                for (int i = 0; i < this.TraitEffects.Length; i++)
                {
                    // Each effect's data is cast with as, so an effect whose Serialize returns
                    // another type leaves a null entry at that index.
                    TraitEffect.TraitEffect.TraitEffectSerialized traitEffectSerializedData2 = this.TraitEffects[i].Serialize() as TraitEffect.TraitEffect.TraitEffectSerialized;
                    traitEffectSerializedData[i] = traitEffectSerializedData2;
                }
            }
            return new AffinityTraitSerialized
            {
                VillagerId = this.VillagerId,
                HasBeenLearned = this.HasBeenLearned,
                RemainingDays = this.RemainingDays,
                TraitEffectsSerialized = traitEffectSerializedData,
                TraitId = base.Id,
            };
        }
        public override void Deserialize(ISerializedData serializedData)
        {
            base.Deserialize(serializedData);
            AffinityTraitSerialized dataToDeserialized = serializedData as AffinityTraitSerialized;
            this.VillagerId = dataToDeserialized.VillagerId;
        }
        #endregion
        #region serialize
        public class AffinityTraitSerialized : Trait.TraitSerialized
        {
            public string VillagerId { get; set; }

            public override Trait CreateInstance()
            {
                return ScriptableObject.CreateInstance<AffinityTrait>();
            }

        }
        #endregion
    }
}
