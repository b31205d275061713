/*
 * Holds one age step of a villager: an id and an inspector-set age range, from which a concrete
 * Age is rolled on a fresh start or restored from save data. Copy clones only the configuration,
 * so Init must run afterwards to give the copy its own Age; Serialize and Deserialize carry only
 * Age.
 */
using System;
using UnityEngine;
using Framework.Save;
using Sirenix.Utilities;


namespace Kingdom.Run.Villager.Identity
{
    [Serializable]
    public class AgeStep : ISerializable
    {
        [SerializeField]
        private AgeStepId id;
        [SerializeField]
        [Tooltip("Pick a random age in the range. When passing this age the villager will be in this age step.")]
        private Vector2Int ageRange;

        public Vector2Int AgeRange => ageRange;

        public AgeStepId Id => id;

        public int Age { get; private set; }

        public void Copy(AgeStep ageStepToCopy)
        {
            id = ageStepToCopy.id;
            ageRange = ageStepToCopy.ageRange;
        }

        public void Init(AgeStepSerialized save = null)
        {
            if (save == null)
            {
                // Unity's integer Random.Range excludes the upper bound, so a range of (20, 30)
                // yields 20 to 29.
                Age = UnityEngine.Random.Range(ageRange.x, ageRange.y);
            }
        }

        public ISerializedData Serialize()
        {
            return new AgeStepSerialized()
            {
                Age = Age,
            };
        }

        public void Deserialize(ISerializedData serializedData)
        {
            AgeStepSerialized ageStepSerialized = serializedData as AgeStepSerialized;

            Age = ageStepSerialized.Age;
        }

        public class AgeStepSerialized : ISerializedData
        {
            public int Age { get; set; }
        }
    }
}
