/*
 * Holds a list of mentoring effects set in the inspector and passes Init and TriggerEffects, with
 * the worker slot, to each non-null entry. For saving, Serialize writes one entry per effect
 * position, using null for empty positions. Deserialize hands saved entries back by index, so the
 * order of the effects must stay the same between saving and loading. The virtual members let
 * subclasses replace the description, setup or triggering.
 */
using System;
using Framework.Save;
using UnityEngine;

namespace Kingdom.Run.Building.Mentoring
{
    [Serializable]
    public class MentoringEffects : ISerializable
    {
        /// <summary>
        /// SerializeReference lets the array hold subclasses of BuildingMentoringEffect. It
        /// defaults to an empty array rather than null.
        /// </summary>
        [SerializeField, SerializeReference] private BuildingMentoringEffect[] mentoringEffects = new BuildingMentoringEffect[0];

        public BuildingMentoringEffect[] Effects
        {
            get { return mentoringEffects; }
        }

        public bool HasMentoringEffects
        {
            get { return mentoringEffects != null && mentoringEffects.Length > 0; }
        }

        public virtual string GetDescriptionLoca()
        {
            return String.Empty;
        }

        public virtual void Init()
        {
            for (int i = 0; i < mentoringEffects.Length; i++)
            {
                // Null entries from the inspector are skipped here, as in TriggerEffects and the
                // save code.
                if(mentoringEffects[i] == null)
                    continue;

                mentoringEffects[i].Init();
            }
        }

        public virtual void TriggerEffects(BuildingProduction.WorkerSlot workerSlot)
        {
            for (int i = 0; i < mentoringEffects.Length; i++)
            {
                if(mentoringEffects[i] == null)
                    continue;

                mentoringEffects[i].TriggerEffect(workerSlot);
            }
        }

        public void Deserialize(ISerializedData serializedData)
        {
            // The direct cast throws if given another kind of serialized data.
            MentoringEffectsSerialized specialSerializedData = (MentoringEffectsSerialized)serializedData;

            // With either array null, nothing is restored and the effects keep their current
            // state.
            if (specialSerializedData.EffectsSerialized != null && mentoringEffects != null)
            {
                for (int i = 0; i < mentoringEffects.Length; i++)
                {
                    // Entries are matched by position. If the save has 2 entries and there are now
                    // 3 effects, the third keeps its current state. Saved entries beyond the
                    // effect count are ignored.
                    if (i >= specialSerializedData.EffectsSerialized.Length)
                        break;

                    // A null effect skips its saved entry without shifting the indexes of later
                    // ones.
                    if (mentoringEffects[i] == null)
                        continue;

                    mentoringEffects[i].Deserialize(specialSerializedData.EffectsSerialized[i]);
                }
            }
        }

        public ISerializedData Serialize()
        {
            // A null effects array produces a null EffectsSerialized, which Deserialize accepts.
            BuildingMentoringEffect.BuildingMentoringEffectSerialized[] serializedEffects = mentoringEffects != null ? new BuildingMentoringEffect.BuildingMentoringEffectSerialized[mentoringEffects.Length] : null;

            if (mentoringEffects != null)
            {
                for (int i = 0; i < mentoringEffects.Length; i++)
                {
                    // Null effects are written as null entries so later entries keep their
                    // indexes.
                    serializedEffects[i] = mentoringEffects[i] != null ? (BuildingMentoringEffect.BuildingMentoringEffectSerialized)mentoringEffects[i].Serialize() : null;
                }
            }

            MentoringEffectsSerialized serializedData = new MentoringEffectsSerialized
            {
                EffectsSerialized = serializedEffects
            };

            return serializedData;
        }

        public class MentoringEffectsSerialized : ISerializedData
        {
            public BuildingMentoringEffect.BuildingMentoringEffectSerialized[] EffectsSerialized { get; set; }
        }
    }
}
