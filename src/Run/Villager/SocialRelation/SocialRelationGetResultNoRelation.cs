/*
 * Decides which relation, if any, two villagers with no existing relation form after an encounter.
 * GetResult copies the current pair and two node tables from SocialRelationOwner.Instance into
 * static fields, rolls the first table to choose positive or negative, then assigns a category.
 * Each outcome calls NewRelation on both villagers at level 1, passing false for villager A and
 * true for villager B, so the link is created in both directions.
 */
using UnityEngine;
using TPLib;

namespace Kingdom.Run.Villager.SocialRelation
{
	/// <summary>
	/// Working values live in static fields, and each call overwrites them from
	/// SocialRelationOwner.Instance before use.
	/// </summary>
	public static class SocialRelationGetResultNoRelation
	{
        private static global::Kingdom.Run.Villager.Villager villagerA;
        private static global::Kingdom.Run.Villager.Villager villagerB;

        /// <summary>
        /// Rolled together with both villagers to choose between a positive and a negative new
        /// relation.
        /// </summary>
        private static SocialRelationNodeAffinity[] node6NewRelationType;

        /// <summary>
        /// Rolled without villagers to pick which positive category to try first.
        /// </summary>
        private static SocialRelationNodeChance[] node7NewPositiveRelationType;

        /// <summary>
        /// Reset to TypeNeighboursFamily at the start of each call, so a value from an earlier
        /// encounter cannot carry over. It changes only when the node-7 table is rolled.
        /// </summary>
        private static SocialRelationOwner.EnumNodeType resultPositiveNewRelation;

        public static void GetResult()
		{
            villagerA = SocialRelationOwner.Instance.VillagerA;
            villagerB = SocialRelationOwner.Instance.VillagerB;

            node6NewRelationType = SocialRelationOwner.Instance.Node6NewRelationType;
            node7NewPositiveRelationType = SocialRelationOwner.Instance.Node7NewPositiveRelationType;

            resultPositiveNewRelation = SocialRelationOwner.EnumNodeType.TypeNeighboursFamily;

            SocialRelationOwner.EnumNodeType resultNewRelation = SocialRelationOwner.Instance.GetResult(node6NewRelationType, villagerA, villagerB);

            // A node-6 result other than NewRelationPositive or NewRelationNegative creates no
            // relation.
            if(resultNewRelation == SocialRelationOwner.EnumNodeType.NewRelationPositive)
            {
                SocialRelationOwner.Instance.Log("LaunchEncounter 6 " + villagerA.Identity.FirstName + " " + villagerB.Identity.FirstName + " new relation positive.");

                // Mentoring is checked only through villager A's building. If A has no building
                // slot, the pair goes straight to the node-7 roll.
                if (villagerA.BuildingSlot != null && villagerA.BuildingSlot.Building.CheckMentoringSituation(villagerA, villagerB))
                {
                    SocialRelationOwner.Instance.Log("LaunchEncounter 7 " + villagerA.Identity.FirstName + " " + villagerB.Identity.FirstName + " gain Mentorship trait.");

                    // Villager A gets the relation with false and villager B with true. The same
                    // pattern repeats for every category below.
                    villagerA.SocialRelations.NewRelation(villagerB, SocialRelationOwner.EnumCategory.Mentorship, false, 1);
                    villagerB.SocialRelations.NewRelation(villagerA, SocialRelationOwner.EnumCategory.Mentorship, true, 1);
                }
                else
                {

                    // The checks below form a fall-through chain: Lust can drop to Romance, and
                    // Romance to Friendship, but never the other way. Example: if the roll gives
                    // Lust for an Adult and a Teen, the Adult test fails and the result becomes
                    // Romance. If both are Teen or older, the age gap passes and they share no
                    // gene, Romance is created; otherwise Friendship is created. A roll outside
                    // these three types creates nothing.
                    resultPositiveNewRelation = SocialRelationOwner.Instance.GetResult(node7NewPositiveRelationType);

                    if (resultPositiveNewRelation == SocialRelationOwner.EnumNodeType.NewPositiveRelationTowardLust)
                    {
                        // Lust needs both villagers at least Adult and no shared genes; otherwise
                        // the result falls through to romance.
                        if (villagerA.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId >= global::Kingdom.Run.Villager.Identity.AgeStepId.Adult &&
                            villagerB.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId >= global::Kingdom.Run.Villager.Identity.AgeStepId.Adult &&
                            villagerA.Legacy.HasCommonGeneWithOtherVillager(villagerB) == false)
                        {
                            // If either villager is married, the lust outcome becomes Adultery
                            // instead of Lust.
                            if (villagerA.Family.MarriedCouple.IsMarried() || villagerB.Family.MarriedCouple.IsMarried())
                            {
                                SocialRelationOwner.Instance.Log("LaunchEncounter 7 " + villagerA.Identity.FirstName + " " + villagerB.Identity.FirstName + " gain Adultery trait.");

                                villagerA.SocialRelations.NewRelation(villagerB, SocialRelationOwner.EnumCategory.Adultery, false, 1);
                                villagerB.SocialRelations.NewRelation(villagerA, SocialRelationOwner.EnumCategory.Adultery, true, 1);
                            }
                            else
                            {
                                SocialRelationOwner.Instance.Log("LaunchEncounter 7 " + villagerA.Identity.FirstName + " " + villagerB.Identity.FirstName + " gain Lust trait.");

                                villagerA.SocialRelations.NewRelation(villagerB, SocialRelationOwner.EnumCategory.Lust, false, 1);
                                villagerB.SocialRelations.NewRelation(villagerA, SocialRelationOwner.EnumCategory.Lust, true, 1);
                            }
                        }
                        else
                        {
                            // Falling back keeps the pair on the positive path, and the romance
                            // check below then runs in the same call.
                            resultPositiveNewRelation = SocialRelationOwner.EnumNodeType.NewPositiveRelationTowardRomance;
                        }
                    }

                    if (resultPositiveNewRelation == SocialRelationOwner.EnumNodeType.NewPositiveRelationTowardRomance)
                    {
                        // Romance needs both at least Teen, an accepted age gap and no shared
                        // genes; otherwise it falls through to friendship.
                        if (villagerA.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId >= global::Kingdom.Run.Villager.Identity.AgeStepId.Teen &&
                            villagerB.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId >= global::Kingdom.Run.Villager.Identity.AgeStepId.Teen &&
                            villagerA.Identity.PhysicalIdentity.PhysicalAging.CheckRomanceAgeGap(villagerB.Identity.PhysicalIdentity.PhysicalAging) &&
                            villagerA.Legacy.HasCommonGeneWithOtherVillager(villagerB) == false)
                        {
                            SocialRelationOwner.Instance.Log("LaunchEncounter 7 " + villagerA.Identity.FirstName + " " + villagerB.Identity.FirstName + " gain Romance trait.");

                            villagerA.SocialRelations.NewRelation(villagerB, SocialRelationOwner.EnumCategory.Romance, false, 1);
                            villagerB.SocialRelations.NewRelation(villagerA, SocialRelationOwner.EnumCategory.Romance, true, 1);
                        }
                        else
                        {
                            // Friendship has no age or gene conditions, so reaching it always
                            // creates a relation.
                            resultPositiveNewRelation = SocialRelationOwner.EnumNodeType.NewPositiveRelationTowardFriendship;
                        }
                    }

                    if (resultPositiveNewRelation == SocialRelationOwner.EnumNodeType.NewPositiveRelationTowardFriendship)
                    {
                        SocialRelationOwner.Instance.Log("LaunchEncounter 7 " + villagerA.Identity.FirstName + " " + villagerB.Identity.FirstName + " gain Friendship trait.");

                        villagerA.SocialRelations.NewRelation(villagerB, SocialRelationOwner.EnumCategory.Friendship, false, 1);
                        villagerB.SocialRelations.NewRelation(villagerA, SocialRelationOwner.EnumCategory.Friendship, true, 1);
                    }
                }
            }
            else if(resultNewRelation == SocialRelationOwner.EnumNodeType.NewRelationNegative)
            {
                SocialRelationOwner.Instance.Log("LaunchEncounter 6 " + villagerA.Identity.FirstName + " " + villagerB.Identity.FirstName + " new relation negative.");

                // Uses the same building check as the positive branch: a mentoring situation gives
                // Exploitation, and anything else gives Enmity.
                if (villagerA.BuildingSlot != null  && villagerA.BuildingSlot.Building.CheckMentoringSituation(villagerA, villagerB))
                {
                    SocialRelationOwner.Instance.Log("LaunchEncounter 7 " + villagerA.Identity.FirstName + " " + villagerB.Identity.FirstName + " gain Exploitation trait.");

                    villagerA.SocialRelations.NewRelation(villagerB, SocialRelationOwner.EnumCategory.Exploitation, false, 1);
                    villagerB.SocialRelations.NewRelation(villagerA, SocialRelationOwner.EnumCategory.Exploitation, true, 1);
                }
                else
                {
                    SocialRelationOwner.Instance.Log("LaunchEncounter 7 " + villagerA.Identity.FirstName + " " + villagerB.Identity.FirstName + " gain Enmity trait.");

                    villagerA.SocialRelations.NewRelation(villagerB, SocialRelationOwner.EnumCategory.Enmity, false, 1);
                    villagerB.SocialRelations.NewRelation(villagerA, SocialRelationOwner.EnumCategory.Enmity, true, 1);
                }
            }
        }
	}
}
