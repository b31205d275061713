/*
 * Holds the two neighbour pools, dating and recruitment, plus the villager items used for
 * neighbours, as a Framework.Owner asset that can be cloned, initialised and saved. Copy shares
 * the source's pool and item references and renames the copy with its instance id. Init generates
 * fresh pools only when no save data is passed, while Deserialize and Serialize route each pool
 * through its own save object. Cheat console commands find dating or recruitment neighbours by
 * villager id, with nested converters supplying the id lists, and then recruit, reset or open the
 * villager popup for each match.
 */
namespace Kingdom.Run.Neighbourhood.Neighbour
{
    using System.Collections.Generic;
    using System.Linq;
    using Framework;
    using Framework.Save;
    using Kingdom.Run.Villager;
    using TPLib;
    using TPLib.Debugging;
    using TPLib.Debugging.Console;
    using UnityEngine;

    [CreateAssetMenu(fileName = "Neighbours Owner 01", menuName = "Kingdom/Neighbourhood/Neighbour/New NeighboursOwner", order = 0)]
    public class NeighboursOwner : Framework.Owner, ISerializable
    {
        [SerializeField] private NeighboursPool datingPool;
        [SerializeField] private NeighboursPool recruitmentPool;
        [SerializeField] private ScriptableObjectsVillagerItems neighboursVillagerItems;

        public NeighboursPool DatingPool
            => datingPool;
        public NeighboursPool RecruitmentPool
            => recruitmentPool;
        public Run.Villager.ScriptableObjectsVillagerItems NeighboursVillagerItems
            => neighboursVillagerItems;
        /// <summary>
        /// Builds a new list on every read, dating neighbours first and then recruitment, with
        /// capacity preset to the combined count. Adding to or removing from the result does not
        /// change the pools.
        /// </summary>
        public List<Neighbour> AllNeighbours
        {
            get
            {
                List<Neighbour> neighbours = new List<Neighbour>(DatingPool.Neighbours.Count + RecruitmentPool.Neighbours.Count);
                neighbours.AddRange(DatingPool.Neighbours);
                neighbours.AddRange(RecruitmentPool.Neighbours);
                return neighbours;
            }
        }

        public override void Copy(Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);
            // The source must be a NeighboursOwner, because its name is read right after this
            // cast.
            NeighboursOwner ownerToCopyAsExpected = ownerToCopy as NeighboursOwner;

            // Example: a source named X and an instance id of -1234 give the name X-1234.
            name = ownerToCopyAsExpected.name + GetInstanceID().ToString();

            // The pools are assigned by reference rather than cloned, so the copy and its source
            // share the same NeighboursPool objects.
            datingPool = ownerToCopyAsExpected.datingPool;
            recruitmentPool = ownerToCopyAsExpected.recruitmentPool;
            neighboursVillagerItems = ownerToCopyAsExpected.neighboursVillagerItems;
        }

        public override void Init(ISerializedData serializedData = null)
        {
            base.Init(serializedData);

            // With save data the pools are left for Deserialize to fill; NeighboursVillagerItems
            // is initialised either way.
            if (serializedData == null)
            {
                DatingPool.Init();
                RecruitmentPool.Init();
            }
            NeighboursVillagerItems.Init();
        }

        [DevConsoleCommand("NeighbourDatingRecruit", Options = DevConsoleCommandOptions.Cheat)]
        public static void DBG_NeighbourDatingRecruit([StringConverter(typeof(StringToNeighbourDatingIdConverter))] string neighbourId)
        {
            List<Neighbour> neighbours = TPSingleton<NeighbourhoodManager>.Instance.NeighbourOwner.DatingPool.Neighbours;
            // Every neighbour whose villager id matches is recruited, not just the first one.
            // Neighbours with no villager are skipped.
            for (int i = 0; i < neighbours.Count; i++)
            {
                if (neighbours[i].Villager != null
                    && neighbours[i].Villager.Id == neighbourId)
                {
                    neighbours[i].Recruit();
                }
            }
        }

        [DevConsoleCommand("NeighbourDatingReset", Options = DevConsoleCommandOptions.Cheat)]
        public static void DBG_NeighbourDatingReset([StringConverter(typeof(StringToNeighbourDatingIdConverter))] string neighbourId)
        {
            List<Neighbour> neighbours = TPSingleton<NeighbourhoodManager>.Instance.NeighbourOwner.DatingPool.Neighbours;
            // Same matching as the recruit command, but each match is reset instead.
            for (int i = 0; i < neighbours.Count; i++)
            {
                if (neighbours[i].Villager != null
                    && neighbours[i].Villager.Id == neighbourId)
                {
                    neighbours[i].Reset();
                }
            }
        }

        [DevConsoleCommand("NeighbourDatingVillagerPopup", Options = DevConsoleCommandOptions.Cheat)]
        public static void DBG_NeighbourDatingVillagerPopup([StringConverter(typeof(StringToNeighbourDatingIdConverter))] string neighbourId)
        {
            List<Neighbour> neighbours = TPSingleton<NeighbourhoodManager>.Instance.NeighbourOwner.DatingPool.Neighbours;
            for (int i = 0; i < neighbours.Count; i++)
            {
                // For each match the popup is re-pointed to that villager, refreshed and then
                // opened, in that order.
                if (neighbours[i].Villager != null
                    && neighbours[i].Villager.Id == neighbourId)
                {
                    TPSingleton<Kingdom.Application.Generic.UILinker>.Instance.VillagerPopup.ChangeVillager(neighbours[i].Villager);
                    TPSingleton<Kingdom.Application.Generic.UILinker>.Instance.VillagerPopup.Refresh();
                    TPSingleton<Kingdom.Application.Generic.UILinker>.Instance.VillagerPopup.Open();
                }
            }
        }

        public class StringToNeighbourDatingIdConverter : StringToStringCollectionEntryConverter
        {
            /// <summary>
            /// Rebuilt from the current dating pool on each access, so the console's choices follow
            /// changes to the pool.
            /// </summary>
            protected override List<string> Entries
                => new List<string>(TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Instance.NeighbourOwner.DatingPool.Neighbours.Select(neighbour => neighbour.Villager.Id));
        }

        [DevConsoleCommand("NeighbourRecruitmentRecruit", Options = DevConsoleCommandOptions.Cheat)]
        public static void DBG_NeighbourRecruitmentRecruit([StringConverter(typeof(StringToNeighbourRecruitmentIdConverter))] string neighbourId)
        {
            // The recruitment-pool counterpart of the dating recruit command; every matching
            // neighbour is recruited.
            List<Neighbour> neighbours = TPSingleton<NeighbourhoodManager>.Instance.NeighbourOwner.RecruitmentPool.Neighbours;
            for (int i = 0; i < neighbours.Count; i++)
            {
                if (neighbours[i].Villager != null
                    && neighbours[i].Villager.Id == neighbourId)
                {
                    neighbours[i].Recruit();
                }
            }
        }

        [DevConsoleCommand("NeighbourRecruitmentReset", Options = DevConsoleCommandOptions.Cheat)]
        public static void DBG_NeighbourRecruitmentReset([StringConverter(typeof(StringToNeighbourRecruitmentIdConverter))] string neighbourId)
        {
            // Resets every recruitment neighbour whose villager id matches.
            List<Neighbour> neighbours = TPSingleton<NeighbourhoodManager>.Instance.NeighbourOwner.RecruitmentPool.Neighbours;
            for (int i = 0; i < neighbours.Count; i++)
            {
                if (neighbours[i].Villager != null
                    && neighbours[i].Villager.Id == neighbourId)
                {
                    neighbours[i].Reset();
                }
            }
        }

        [DevConsoleCommand("NeighbourRecruitmentVillagerPopup", Options = DevConsoleCommandOptions.Cheat)]
        public static void DBG_NeighbourRecruitmentVillagerPopup([StringConverter(typeof(StringToNeighbourRecruitmentIdConverter))] string neighbourId)
        {
            // Opens the villager popup for each matching recruitment neighbour, in the same order
            // of steps as the dating variant.
            List<Neighbour> neighbours = TPSingleton<NeighbourhoodManager>.Instance.NeighbourOwner.RecruitmentPool.Neighbours;
            for (int i = 0; i < neighbours.Count; i++)
            {
                if (neighbours[i].Villager != null
                    && neighbours[i].Villager.Id == neighbourId)
                {
                    TPSingleton<Kingdom.Application.Generic.UILinker>.Instance.VillagerPopup.ChangeVillager(neighbours[i].Villager);
                    TPSingleton<Kingdom.Application.Generic.UILinker>.Instance.VillagerPopup.Refresh();
                    TPSingleton<Kingdom.Application.Generic.UILinker>.Instance.VillagerPopup.Open();
                }
            }
        }

        public class StringToNeighbourRecruitmentIdConverter : StringToStringCollectionEntryConverter
        {
            /// <summary>
            /// Rebuilt from the current recruitment pool on each access.
            /// </summary>
            protected override List<string> Entries
                => new List<string>(TPSingleton<Kingdom.Run.Neighbourhood.NeighbourhoodManager>.Instance.NeighbourOwner.RecruitmentPool.Neighbours.Select(neighbour => neighbour.Villager.Id));
        }

        public void Deserialize(ISerializedData serializedData)
        {
            // Expects the object that Serialize below produces; each pool then rebuilds itself
            // from its own part.
            NeighbourOwnerSerialized serializedAsExpected = serializedData as NeighbourOwnerSerialized;

            DatingPool.Deserialize(serializedAsExpected.DatingPoolSerialized);
            RecruitmentPool.Deserialize(serializedAsExpected.RecruitmentPoolSerialized);
        }

        public ISerializedData Serialize()
        {
            // Each pool's result is cast back to NeighbourPoolSerialized, the type that
            // NeighboursPool.Serialize builds.
            return new NeighbourOwnerSerialized()
            {
                DatingPoolSerialized = (DatingPool.Serialize() as NeighboursPool.NeighbourPoolSerialized),
                RecruitmentPoolSerialized = (RecruitmentPool.Serialize() as NeighboursPool.NeighbourPoolSerialized)
            };
        }

        /// <summary>
        /// Save payload holding one entry per pool.
        /// </summary>
        public class NeighbourOwnerSerialized : ISerializedData
        {
            public NeighboursPool.NeighbourPoolSerialized DatingPoolSerialized { get; set; }
            public NeighboursPool.NeighbourPoolSerialized RecruitmentPoolSerialized { get; set; }
        }
    }
}
