/*
 * Hands out random villager names without repeats by keeping, for female first names, male first
 * names and last names, a pool of indexes into the matching name list. Each draw removes one
 * index, and a pool that has run empty is refilled with every index of its list, so names only
 * come back once a whole cycle is used up. Init builds fresh pools only when no saved data is
 * passed. Serialize writes each pool as a dash-joined string of indexes and Deserialize parses
 * them back, rebuilding a full pool from any empty string. Stored indexes only mean the same names
 * while the name lists keep their order and length.
 */
using Framework;
using Framework.Save;
using Kingdom.Run.Villager.Identity;
using System.Collections.Generic;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Villager
{
    [CreateAssetMenu(fileName = "VillagerNamePool 01", menuName = "Kingdom/Villager/Identity/New VillagerNamePool", order = 0)]
    public class VillagerNamePool : Owner, ISerializable
    {
        #region Serialization
        /// <summary>
        /// Each pool is stored as its indexes joined by '-', for example indexes 4, 0 and 7 become
        /// "4-0-7"; an empty pool becomes an empty string.
        /// </summary>
        public class VillagerNamePoolSerialized : ISerializedData
        {
            public string PoolFemaleFirstNames { get; set; }
            public string PoolMaleFirstNames { get; set; }
            public string PoolLastNames { get; set; }
        }
        #endregion Serialization

        #region Parameters
        /// <summary>
        /// These hold indexes into the NamesAndEquivalents lists below, not names; an index leaves
        /// its pool when it is drawn.
        /// </summary>
        public List<int> PoolFemaleFirstNames { get; private set; } = new List<int>();
        public List<int> PoolMaleFirstNames { get; private set; } = new List<int>();
        public List<int> PoolLastNames { get; private set; } = new List<int>();
        #endregion Parameters

        #region Accessors
        [SerializeField] private NameList femaleFirstNames;
        [SerializeField] private NameList maleFirstNames;
        [SerializeField] private NameList lastNames;
        [SerializeField] private VillagersOwner villageOwner;
        #endregion Accessors

        #region Init
        /// <summary>
        /// Copies the base Owner data and points at the same name lists as the source, leaving the
        /// index pools untouched, so they still have to be filled by CreateNamePool or Deserialize.
        /// </summary>
        public void Copy(VillagerNamePool villagerNamePoolToCopy)
        {
            Copy((Owner)villagerNamePoolToCopy);

            femaleFirstNames = villagerNamePoolToCopy.femaleFirstNames;
            maleFirstNames = villagerNamePoolToCopy.maleFirstNames;
            lastNames = villagerNamePoolToCopy.lastNames;
        }

        public override void Init(ISerializedData serializedData = null)
        {
            base.Init(serializedData);
            
            // With saved data the pools are not built here.
            if(serializedData == null)
                CreateNamePool();
        }
        #endregion Init

        #region Pool
        /// <summary>
        /// Resets all three pools to every index of their lists, so names drawn earlier become
        /// available again.
        /// </summary>
        public void CreateNamePool()
        {
            Log($"Init {maleFirstNames.NamesAndEquivalents.Count} male first names.");
            GeneratePool(PoolMaleFirstNames, maleFirstNames.NamesAndEquivalents);
            Log($"Init {femaleFirstNames.NamesAndEquivalents.Count} female first names.");
            GeneratePool(PoolFemaleFirstNames, femaleFirstNames.NamesAndEquivalents);
            Log($"Init {lastNames.NamesAndEquivalents.Count} last names.");
            GeneratePool(PoolLastNames, lastNames.NamesAndEquivalents);
        }

        /// <summary>
        /// Example: a list of 3 names gives the pool 0, 1, 2; clearing first means any indexes
        /// still left in the pool are discarded.
        /// </summary>
        public void GeneratePool(List<int> pool, List<NameAndEquivalents> refArray)
        {
            pool.Clear();
            Log($"Generate pool with {refArray.Count} name indexes.");
            for (int i = 0; i < refArray.Count; i++)
            {
                pool.Add(i);
            }
        }

        /// <summary>
        /// The male flag only selects between the two first name pools and is ignored for last
        /// names.
        /// </summary>
        public NameAndEquivalents GetRandomNameFromPool(bool firstName, bool male = false)
        {
            if (firstName)
            {
                if (male)
                {
                    return GetRandomNameFromPool(PoolMaleFirstNames, maleFirstNames.NamesAndEquivalents);
                }
                else
                {
                    return GetRandomNameFromPool(PoolFemaleFirstNames, femaleFirstNames.NamesAndEquivalents);
                }
            }
            else
            {
                return GetRandomNameFromPool(PoolLastNames, lastNames.NamesAndEquivalents);
            }
        }

        /// <summary>
        /// Looks for an exact RomanName match in the matching list without touching any pool, and
        /// returns null when no entry matches.
        /// </summary>
        public NameAndEquivalents FindNameAndEquivalents(string name, bool firstName, bool male = false)
        {
            NameAndEquivalents nameAndEquivalents = null;

            if (firstName)
            {
                if (male)
                {
                    nameAndEquivalents = maleFirstNames.NamesAndEquivalents.Find(x => x.RomanName == name);
                }
                else
                {
                    nameAndEquivalents = femaleFirstNames.NamesAndEquivalents.Find(x => x.RomanName == name);
                }
            }
            else
            {
                nameAndEquivalents = lastNames.NamesAndEquivalents.Find(x => x.RomanName == name);
            }

            return nameAndEquivalents;
        }

        /// <summary>
        /// Draws a random position, returns the name whose index is stored there and removes that
        /// position. For example, with pool [2, 5, 7] and a random position of 1, name index 5 is
        /// returned and the pool becomes [2, 7]. An empty pool is refilled first.
        /// </summary>
        private NameAndEquivalents GetRandomNameFromPool(List<int> pool, List<NameAndEquivalents> refArray)
        {
            if (pool.Count == 0)
            {
                GeneratePool(pool, refArray);
            }

            // The integer overload of Random.Range excludes the upper bound, so the position is
            // always within the pool.
            int indexInPool = UnityEngine.Random.Range(0, pool.Count);
            int indexOfName = pool[indexInPool];

            // A stored index can be past the end of the list when the list shrank after the pool
            // was built or saved; the draw then uses the first name and removes the first pool
            // entry instead.
            if (indexOfName >= refArray.Count)
            {
                LogError($"Index exceed name array {refArray}.");
                indexInPool = 0;
                indexOfName = 0;
            }

            NameAndEquivalents nameAndEquivalents = refArray[indexOfName];
            Log($"Name {nameAndEquivalents.RomanName} number {indexOfName} removed at index {indexInPool}.");
            pool.RemoveAt(indexInPool);

            return nameAndEquivalents;
        }
        #endregion Pool

        #region Save
        public ISerializedData Serialize()
        {
            VillagerNamePoolSerialized serializedData = new VillagerNamePoolSerialized();

            serializedData.PoolFemaleFirstNames = string.Empty;
            for (int i = 0; i < PoolFemaleFirstNames.Count; i++)
            {
                // The separator goes before every element except the first, so no leading or
                // trailing dash is written.
                serializedData.PoolFemaleFirstNames += (i == 0 ? string.Empty : "-") + PoolFemaleFirstNames[i].ToString();
            }
            
            serializedData.PoolMaleFirstNames = string.Empty;
            for (int i = 0; i < PoolMaleFirstNames.Count; i++)
            {
                serializedData.PoolMaleFirstNames += (i == 0 ? string.Empty : "-") + PoolMaleFirstNames[i].ToString();
            }

            serializedData.PoolLastNames = string.Empty;
            for (int i = 0; i < PoolLastNames.Count; i++)
            {
                serializedData.PoolLastNames += (i == 0 ? string.Empty : "-") + PoolLastNames[i].ToString();
            }

            Log($"Serialize male {PoolMaleFirstNames.Count} name indexes.");
            Log($"Serialize female {PoolFemaleFirstNames.Count} name indexes.");
            Log($"Serialize last {PoolLastNames.Count} name indexes.");

            return serializedData;
        }

        /// <summary>
        /// Expects the data to be a VillagerNamePoolSerialized. Clears all three pools, then fills
        /// each from its string, splitting on '-' and parsing every part as an int.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            VillagerNamePoolSerialized deserialializationObject = serializedData as VillagerNamePoolSerialized;

            PoolFemaleFirstNames.Clear();
            PoolMaleFirstNames.Clear();
            PoolLastNames.Clear();

            // A pool saved empty, with all its names used, is restored as a full pool, just as the
            // next draw would have refilled it.
            if (deserialializationObject.PoolMaleFirstNames == string.Empty)
            {
                GeneratePool(PoolMaleFirstNames, maleFirstNames.NamesAndEquivalents);
            } 
            else
            {
                string[] indexes = deserialializationObject.PoolMaleFirstNames.Split('-');
                for (int i = 0; i < indexes.Length; i++)
                {
                    PoolMaleFirstNames.Add(int.Parse(indexes[i]));
                }
            }

            if (deserialializationObject.PoolFemaleFirstNames == string.Empty)
            {
                GeneratePool(PoolFemaleFirstNames, femaleFirstNames.NamesAndEquivalents);
            } 
            else 
            { 
                string[] indexes = deserialializationObject.PoolFemaleFirstNames.Split('-');
                for (int i = 0; i < indexes.Length; i++)
                {
                    PoolFemaleFirstNames.Add(int.Parse(indexes[i]));
                }
            }

            if (deserialializationObject.PoolLastNames == string.Empty)
            {
                GeneratePool(PoolLastNames, lastNames.NamesAndEquivalents);
            } 
            else
            {
                string[] indexes = deserialializationObject.PoolLastNames.Split('-');
                for (int i = 0; i < indexes.Length; i++)
                {
                    PoolLastNames.Add(int.Parse(indexes[i]));
                }
            }

            Log($"Deserialize male {PoolMaleFirstNames.Count} name indexes.");
            Log($"Deserialize female {PoolFemaleFirstNames.Count} name indexes.");
            Log($"Deserialize last {PoolLastNames.Count} name indexes.");
        }
        #endregion Save
    }
}
