/*
 * Chooses the two villagers for a social encounter and passes them to
 * SocialRelationOwner.SetVillagerInfo, along with whether they should already be related. Without
 * a forced pair, it picks a random living villager A and builds candidate pools: neighbours plus
 * family, coworkers, and everyone else. It then rolls which pool to try first and falls back to
 * the others when a pool yields nobody. A second roll keeps only candidates with a relation to A,
 * or only those without one, and B is drawn from what remains. The helpers read the static lists
 * and villagerA set by GetVillagers, and any early return skips SetVillagerInfo.
 */
using System.Collections.Generic;
using TPLib;
using Kingdom.Run.Town;
using UnityEngine;

namespace Kingdom.Run.Villager.SocialRelation
{
    public static class SocialRelationGetVillagers
    {
        /// <summary>
        /// Candidates for B. Each GetList helper appends its pool and drops A, so after a helper
        /// returns false the list is empty again and the next fallback starts from nothing.
        /// </summary>
        private static          List<Villager> listVillagers       = new List<Villager>();
        private static          List<Villager> listNeighboursFamily = new List<Villager>();
        private static          List<Villager> listCoworker        = new List<Villager>();
        private static bool mustHaveARelation;
        private static Villager       villagerA;
        private static Villager       villagerB;
        private static          SocialRelationNodeChance[] node1PartnerType;
        private static          SocialRelationNodeChance[] node2RelationExist;

        public static void GetVillagers(Villager forcedVillagerA, Villager forcedVillagerB)
        {
            // All shared state is reset so a previous encounter's pools and villagers cannot leak
            // into this one.
            villagerA              = null;
            villagerB              = null;
            listVillagers        = new List<Villager>();
            listNeighboursFamily = new List<Villager>();
            listCoworker         = new List<Villager>();
            node1PartnerType     = SocialRelationOwner.Instance.Node1PartnerType;
            node2RelationExist   = SocialRelationOwner.Instance.Node2RelationExist;

            // A random pair is chosen unless both villagers are forced; a single forced villager
            // is ignored.
            if (forcedVillagerA == null || forcedVillagerB == null)
            {
                villagerA = TPSingleton<TownManager>.Instance.VillagerOwner.GetRandomVillager(TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers, true);
                if (villagerA == null)
                {
                    return;
                }

                SocialRelationOwner.Instance.Log("LaunchEncounter 1 villagerA : " + villagerA.Identity.FirstName + ".");
                // Neighbours and family form one pool; a villager who is both appears twice.
                listNeighboursFamily =  TPSingleton<TownManager>.Instance.Road.GetVillagersLivingNextOfVillager(villagerA);
                listNeighboursFamily.AddRange(villagerA.Family.GetVillagerList());

                // Without a building slot A has no coworkers, and that pool stays empty.
                if (villagerA.BuildingSlot != null)
                {
                    listCoworker = villagerA.BuildingSlot.Building.GetAllVillagers();
                }

                switch (SocialRelationOwner.Instance.GetResult(node1PartnerType))
                {
                    case SocialRelationOwner.EnumNodeType.TypeNeighboursFamily:
                        if (!GetListNeighboursFamily())
                        {
                            // When the rolled pool is empty, the other two are ordered by their
                            // own weights, with node1PartnerType indexes 0, 1 and 2 used as the
                            // neighbours/family, coworker and other weights. Example: weights 30
                            // and 20 give Random.Range(0, 50) <= 30, so coworkers are tried first
                            // about 60% of the time, and others only if that comes back empty.
                            if (Random.Range(0f, node1PartnerType[1].PercentageChance + node1PartnerType[2].PercentageChance) <= node1PartnerType[1].PercentageChance)
                            {
                                if (!GetListCoworker())
                                {
                                    GetListOthers();
                                }
                            }
                            else
                            {
                                if (!GetListOthers())
                                {
                                    GetListCoworker();
                                }
                            }
                        }
                        break;

                    case SocialRelationOwner.EnumNodeType.TypeCoworkers:
                        if (!GetListCoworker())
                        {
                            if (Random.Range(0f, node1PartnerType[0].PercentageChance + node1PartnerType[2].PercentageChance) <= node1PartnerType[0].PercentageChance)
                            {
                                if (!GetListNeighboursFamily())
                                {
                                    GetListOthers();
                                }
                            }
                            else
                            {
                                if (!GetListOthers())
                                {
                                    GetListNeighboursFamily();
                                }
                            }
                        }
                        break;

                    case SocialRelationOwner.EnumNodeType.TypeOthers:
                        if (!GetListOthers())
                        {
                            if (Random.Range(0f, node1PartnerType[0].PercentageChance + node1PartnerType[1].PercentageChance) <= node1PartnerType[0].PercentageChance)
                            {
                                if (!GetListNeighboursFamily())
                                {
                                    GetListCoworker();
                                }
                            }
                            else
                            {
                                if (!GetListCoworker())
                                {
                                    GetListNeighboursFamily();
                                }
                            }
                        }
                        break;
                }

                listVillagers.Remove(villagerA);
                SocialRelationOwner.Instance.Log(string.Format("LaunchEncounter 2 list count : {0}.", listVillagers.Count));

                if (listVillagers.Count == 0)
                {
                    return;
                }

                // The second roll states whether B should already have a relation with A; if no
                // candidate fits, the wish is flipped. The retry cannot fail on a non-empty list,
                // because the first call fails only when every candidate meets the opposite
                // condition, so the flipped filter keeps them all.
                mustHaveARelation = SocialRelationOwner.Instance.GetResult(node2RelationExist) == SocialRelationOwner.EnumNodeType.KeepHaveRelation;
                if (!GetListRelation(mustHaveARelation))
                {
                    mustHaveARelation = !mustHaveARelation;
                    GetListRelation(mustHaveARelation);
                }

                SocialRelationOwner.Instance.Log(string.Format("LaunchEncounter 3 list count : {0}.", listVillagers.Count));

                if (listVillagers.Count == 0)
                {
                    return;
                }

                villagerB = TPSingleton<TownManager>.Instance.VillagerOwner.GetRandomVillager(listVillagers, true);
                SocialRelationOwner.Instance.Log("LaunchEncounter 4 villagerB : " + villagerB.Identity.FirstName + ".");

                if (villagerB == null)
                {
                    return;
                }
            }
            else
            {
                // Forced pair: no pools or rolls are used, and the relation flag just reflects
                // whether A already has a relation with B.
                villagerA         = forcedVillagerA;
                villagerB         = forcedVillagerB;
                mustHaveARelation = villagerA.SocialRelations.HasARelationWith(villagerB);
            }

            SocialRelationOwner.Instance.SetVillagerInfo(villagerA, villagerB, mustHaveARelation);
        }

        public static bool GetListNeighboursFamily()
        {
            SocialRelationOwner.Instance.Log("LaunchEncounter 2 Go for TypeNeighboursFamily.");
            // Appends the pool, removes A and reports whether any candidate remains; callers treat
            // false as a signal to try the next pool.
            listVillagers.AddRange(listNeighboursFamily);
            listVillagers.Remove(villagerA);
            return listVillagers.Count > 0;
        }

        public static bool GetListCoworker()
        {
            SocialRelationOwner.Instance.Log("LaunchEncounter 2 Go for TypeCoworkers.");
            listVillagers.AddRange(listCoworker);
            listVillagers.Remove(villagerA);
            return listVillagers.Count > 0;
        }

        public static bool GetListOthers()
        {
            SocialRelationOwner.Instance.Log("LaunchEncounter 2 Go for TypeOthers.");
            // All living villagers, with one occurrence removed for each entry of the
            // neighbour/family and coworker pools, and then A.
            listVillagers.AddRange(TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers);
            for (int i = 0; i < listNeighboursFamily.Count; i++)
            {
                listVillagers.Remove(listNeighboursFamily[i]);
            }
            for (int i = 0; i < listCoworker.Count; i++)
            {
                listVillagers.Remove(listCoworker[i]);
            }
            listVillagers.Remove(villagerA);
            return listVillagers.Count > 0;
        }

        /// <summary>
        /// Filters candidates by whether each already has a relation with A; relation = true keeps
        /// the related ones. It first counts how many would be removed, and if that is all of them
        /// it returns false and leaves the list untouched. Example: 3 candidates, none related to
        /// A, relation true: the count of 3 equals 3, so the call returns false and removes
        /// nothing.
        /// </summary>
        public static bool GetListRelation(bool relation)
        {
            SocialRelationOwner.Instance.Log(string.Format("LaunchEncounter 3 Go for Relation {0}.", relation));
            int count = 0;
            for (int i = listVillagers.Count - 1; i >= 0; i--)
            {
                if ((!listVillagers[i].SocialRelations.HasARelationWith(villagerA) && relation) ||
                    (listVillagers[i].SocialRelations.HasARelationWith(villagerA) && !relation))
                {
                    count++;
                }
            }

            if (count == listVillagers.Count)
            {
                return false;
            }

            // Walks backwards so RemoveAt does not shift items still to be checked.
            for (int i = listVillagers.Count - 1; i >= 0; i--)
            {
                if ((!listVillagers[i].SocialRelations.HasARelationWith(villagerA) && relation) ||
                    (listVillagers[i].SocialRelations.HasARelationWith(villagerA) && !relation))
                {
                    listVillagers.RemoveAt(i);
                }
            }

            return true;
        }
    }
}
