/*
 * Describes one villager class: an id, a timed resource production, the services it provides and a
 * color set. Localization keys are built from the id. The unique identifier joins the owning
 * villager's id with the class id, so ClassesOwner and its Villager must be set before
 * CreateUniqueIdentifier. GetResourceProduction rescales a base amount by the production time.
 */
using Kingdom.Run.Resource;
using Kingdom.Run.Service;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
using TPLib;

namespace Kingdom.Run.Villager.Class
{
    [CreateAssetMenu(fileName = "Class 01", menuName = "Kingdom/Villager/Class/New Class", order = 0)]
    public class Class : SerializedScriptableObject, IResourceProducer
    {
        public ClassProductions ClassProduction => classProduction;

        public QuantifiedService[] ClassServices => classServices;

        public ClassesOwner ClassesOwner { get; set; }
        public string Id => id;
        public string NameLocaKey => $"Class_Name_{id}";

        public string PluralNameLocaKey => $"Class_Name_{id}_Plural";
        public UniqueIdentifier UniqueId { get; set; }

        public DataColorDictionary ClassColor => classColor;

        /// <summary>
        /// Takes id, production and services from the default class's VillagerClass; the color is
        /// not copied, and the arrays and objects are shared by reference.
        /// </summary>
        public void Copy(ClassesOwner.DefaultClass classToCopy)
        {
            id = classToCopy.VillagerClass.id;
            classProduction = classToCopy.VillagerClass.classProduction;
            classServices = classToCopy.VillagerClass.classServices;
        }
        public void CreateUniqueIdentifier()
        {
            UniqueId = new($"Class", int.MinValue, new string[] { ClassesOwner.Villager.Id, id });
        }
        /// <summary>
        /// Rescales baseVal to a 30-unit period and rounds up: baseVal 10 with Time 60 gives 5,
        /// Time 30 leaves it at 10, and Time 7 gives 42.86, which rounds up to 43.
        /// </summary>
        public int GetResourceProduction(int baseVal)
        {
            // int.MinValue is passed back unchanged instead of being scaled.
            if (baseVal == int.MinValue)
                return baseVal;

            return Mathf.CeilToInt((float)baseVal / ClassProduction.Time * 30);
        }
        public void Init() { }

        [SerializeField]
        private string id = string.Empty;

        [SerializeField]
        private ClassProductions classProduction;
        [System.Serializable]
        public class ClassProductions
        {
            public int Time => time;
            public ResourceAmount ResourceAmount => resourceAmount;

            /// <summary>
            /// Production period, limited to 1 through 1000 in the inspector, which keeps the
            /// divisor above zero for assets edited there.
            /// </summary>
            [SerializeField, Range(1, 1000)]
            private int time = 30;

            [SerializeField]
            private ResourceAmount resourceAmount;
        }

        /// <summary>
        /// Lets assets serialized under the name classServives still load into this field.
        /// </summary>
        [FormerlySerializedAs("classServives")]
        [SerializeField]
        private QuantifiedService[] classServices;

        [SerializeField]
        private DataColorDictionary classColor;
    }
}
