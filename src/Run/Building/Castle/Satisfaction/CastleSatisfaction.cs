/*
 * Tracks satisfaction for each villager class of the castle. Init turns the inspector-set
 * dictionary keyed by Class objects into a lookup keyed by class Id, which the save code and the
 * console commands use, so Init must run before any of them. Each class's change event is relayed
 * as OnOneSatisfactionChanged. Saving writes one entry per class, and loading matches entries back
 * by their Id.
 */
using Framework.Save;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Class;
using Sirenix.Serialization;
using System.Collections.Generic;
using System;
using TPLib;
using TPLib.Debugging.Console;

namespace Kingdom.Run.Building.Castle.Satisfaction
{
    [Serializable]
    public class CastleSatisfaction : ISerializable
    {
        public class CastleSatisfactionSerialized : ISerializedData
        {
            public ClassSatisfaction.ClassSatisfactionSerialized[] ClassSatisfactionsSerialized { get; set; }
        }

        /// <summary>
        /// Authored data keyed by Class and serialized through Odin; Copy shares this same
        /// dictionary instance.
        /// </summary>
        [OdinSerialize]
        private Dictionary<Class, ClassSatisfaction> classesSatisfaction;

        /// <summary>
        /// Null until Init runs.
        /// </summary>
        public Dictionary<string, ClassSatisfaction> ClassesSatisfaction { get; private set; }

        /// <summary>
        /// on: OnOneSatisfactionChanged
        /// </summary>
        public event Action OnOneSatisfactionChanged = () => { };

        public virtual void Deserialize(ISerializedData serializedData)
        {
            CastleSatisfactionSerialized castleSatisfactionClassData = serializedData as CastleSatisfactionSerialized;
            // Entries are matched by Id rather than by position, so save order does not matter; an
            // Id missing from the lookup throws KeyNotFoundException.
            for (int i = 0; i < castleSatisfactionClassData.ClassSatisfactionsSerialized.Length; i++)
            {
                this.ClassesSatisfaction[castleSatisfactionClassData.ClassSatisfactionsSerialized[i].Id].Deserialize(castleSatisfactionClassData.ClassSatisfactionsSerialized[i]);
            }
        }

        [DevConsoleCommand("CastleSatisfactionDecrease")]
        public static void DBG_CastleSatisfactionDecrease([StringConverter(typeof(ClassesOwner.StringToClassIdConverter))] string classId, int valueAdded)
        {
            // classId indexes the lookup directly, so an unknown id throws KeyNotFoundException.
            TPSingleton<TownManager>.Instance.BuildingOwner.Castle.CastleSatisfaction.ClassesSatisfaction[classId].DecreaseValue(valueAdded);
        }

        [DevConsoleCommand("CastleSatisfactionGet")]
        public static void DBG_CastleSatisfactionGet([StringConverter(typeof(ClassesOwner.StringToClassIdConverter))] string classId)
        {
            TPSingleton<TPLib.Debugging.DebugManager>.Instance.LogDevConsole($"{classId} satisfaction is currently {TPSingleton<TownManager>.Instance.BuildingOwner.Castle.CastleSatisfaction.ClassesSatisfaction[classId].CurrentValue}");
        }

        [DevConsoleCommand("CastleSatisfactionIncrease")]
        public static void DBG_CastleSatisfactionIncrease([StringConverter(typeof(ClassesOwner.StringToClassIdConverter))] string classId, int valueAdded)
        {
            TPSingleton<TownManager>.Instance.BuildingOwner.Castle.CastleSatisfaction.ClassesSatisfaction[classId].IncreaseValue(valueAdded);
        }

        public void Copy(CastleSatisfaction castleSatisfactionToCopy)
        {
            this.classesSatisfaction = castleSatisfactionToCopy.classesSatisfaction;
        }

        public void Init()
        {
            this.ClassesSatisfaction = new Dictionary<string, ClassSatisfaction>();
            foreach (KeyValuePair<Class, ClassSatisfaction> element in this.classesSatisfaction)
            {
                // The back-reference is set before Init, so each ClassSatisfaction already has its
                // class during its own initialisation.
                element.Value.Class = element.Key;

                element.Value.Init();
                // Subscribed after Init, so changes raised inside Init are not relayed.
                element.Value.OnSatisfactionChanged += this.TriggerOnOneSatisfactionChanged;
                // Dictionary.Add throws if two classes share an Id.
                this.ClassesSatisfaction.Add(element.Key.Id, element.Value);
            }
        }

        private void TriggerOnOneSatisfactionChanged()
        {
            this.OnOneSatisfactionChanged();
        }

        public virtual ISerializedData Serialize()
        {
            ClassSatisfaction.ClassSatisfactionSerialized[] classesSatisfactionSerialized = new ClassSatisfaction.ClassSatisfactionSerialized[ClassesSatisfaction.Count];
            // Keys are copied into a list so entries can be read by index; their order follows
            // dictionary enumeration, which Deserialize does not depend on.
            List<string> keys = new List<string>(ClassesSatisfaction.Keys);

            for (int i = 0; i < classesSatisfactionSerialized.Length; i++)
            {
                classesSatisfactionSerialized[i] = ClassesSatisfaction[keys[i]].Serialize() as ClassSatisfaction.ClassSatisfactionSerialized;
            }

            return new CastleSatisfactionSerialized
            {
                ClassSatisfactionsSerialized = classesSatisfactionSerialized,
            };
        }
    }
}
