/*
 * Resolves one social encounter between two villagers held by SocialRelationOwner. It copies the
 * pair and three weighted decision tables from the owner, rolls them in sequence and applies the
 * result. The first roll picks between a temporary trait and a relation change. The trait path
 * then rolls for a positive or negative trait, and the relation path rolls a pair-aware table for
 * the direction of change. Each outcome either moves the relation level from both villagers' sides
 * or gives both the same random trait for their relation's category, recorded in the journal.
 */
using Kingdom.Run.Villager.Trait;

namespace Kingdom.Run.Villager.SocialRelation
{
    public static class SocialRelationGetResultRelation
    {
        /// <summary>
        /// Scratch state for one GetResult call; every field is overwritten at the start of each
        /// call, and tempTrait and tempRelation are cleared so values from the previous encounter
        /// are never read.
        /// </summary>
        private static Villager           villagerA;
        private static Villager           villagerB;
        /// <summary>
        /// Weighted tables rolled through SocialRelationOwner.GetResult: this one chooses trait
        /// versus relation change, node4 chooses the trait's sign, and node5 (affinity-based,
        /// rolled with both villagers) chooses the direction of the relation change.
        /// </summary>
        private static SocialRelationNodeChance[] node3AddTempTraitOrGrowRelation;
        private static SocialRelationNodeChance[] node4AddTempTraitType;
        private static SocialRelationNodeAffinity[] node5GrowRelationType;
        private static Trait.Trait              tempTrait;
        private static Relation tempRelation;

        public static void GetResult()
        {
            villagerA                   = SocialRelationOwner.Instance.VillagerA;
            villagerB                   = SocialRelationOwner.Instance.VillagerB;
            node3AddTempTraitOrGrowRelation = SocialRelationOwner.Instance.Node3AddTempTraitOrGrowRelation;
            node4AddTempTraitType       = SocialRelationOwner.Instance.Node4AddTempTraitType;
            node5GrowRelationType       = SocialRelationOwner.Instance.Node5GrowRelationType;
            tempTrait                   = null;
            tempRelation                = null;

            // Encounters only act on an existing relation; when GetRelationWith finds none, the
            // method ends before any roll or log.
            if (villagerA.SocialRelations.GetRelationWith(villagerB, SocialRelationOwner.EnumCategory.None) == null)
            {
                return;
            }

            SocialRelationOwner.EnumNodeType result = SocialRelationOwner.Instance.GetResult(node3AddTempTraitOrGrowRelation);
            switch (result)
            {
                case SocialRelationOwner.EnumNodeType.AddTempTrait:
                    // The second roll decides the sign of the trait; any result other than the two
                    // handled cases changes nothing.
                    switch (SocialRelationOwner.Instance.GetResult(node4AddTempTraitType))
                    {
                        case SocialRelationOwner.EnumNodeType.AddTempTraitPositive:
                            SocialRelationOwner.Instance.Log("LaunchEncounter 5 " + villagerA.Identity.FirstName + " " + villagerB.Identity.FirstName + " Trait temp positive.");
                            // The trait is drawn for the category of A's relation with B, with
                            // true asking for a positive one; the same trait instance goes to the
                            // journal and to both villagers.
                            tempTrait = SocialRelationOwner.Instance.GetRandomTraitForCategory(villagerA.SocialRelations.GetRelationWith(villagerB, SocialRelationOwner.EnumCategory.None).Category, true);
                            SocialRelationOwner.Instance.AddRelationTraitToJournal(villagerA, villagerB, tempTrait);
                            villagerA.TraitsOwner.AddTraits(new[] { tempTrait }, false, false, false, SocialRelationOwner.Instance.DisplayAddRemoveTraitInJournal);
                            villagerB.TraitsOwner.AddTraits(new[] { tempTrait }, false, false, false, SocialRelationOwner.Instance.DisplayAddRemoveTraitInJournal);
                            break;
                        case SocialRelationOwner.EnumNodeType.AddTempTraitNegative:
                            SocialRelationOwner.Instance.Log("LaunchEncounter 5 " + villagerA.Identity.FirstName + " " + villagerB.Identity.FirstName + " Trait temp negative.");
                            tempTrait = SocialRelationOwner.Instance.GetRandomTraitForCategory(villagerA.SocialRelations.GetRelationWith(villagerB, SocialRelationOwner.EnumCategory.None).Category, false);
                            SocialRelationOwner.Instance.AddRelationTraitToJournal(villagerA, villagerB, tempTrait);
                            villagerA.TraitsOwner.AddTraits(new[] { tempTrait }, false, false, false, SocialRelationOwner.Instance.DisplayAddRemoveTraitInJournal);
                            villagerB.TraitsOwner.AddTraits(new[] { tempTrait }, false, false, false, SocialRelationOwner.Instance.DisplayAddRemoveTraitInJournal);
                            break;
                    }
                    break;
                case SocialRelationOwner.EnumNodeType.GrowRelation:
                    // Cached so the category and level checks below read one relation object; only
                    // A's side is examined, although both sides are changed.
                    tempRelation = villagerA.SocialRelations.GetRelationWith(villagerB, SocialRelationOwner.EnumCategory.None);
                    // This overload also receives the villagers, so the positive/negative odds can
                    // depend on the pair, unlike the earlier rolls.
                    switch (SocialRelationOwner.Instance.GetResult(node5GrowRelationType, villagerA, villagerB))
                    {
                        case SocialRelationOwner.EnumNodeType.GrowRelationPositive:
                            // A positive change is allowed unless the relation is Matrimony, or is
                            // a category other than Enmity and Exploitation already at
                            // GetMaxLevelForCategory; those two hostile categories always qualify.
                            // Example: a non-hostile relation at its max level fails this test and
                            // gets a positive temporary trait instead.
                            if (tempRelation.Category != SocialRelationOwner.EnumCategory.Matrimony &&
                                (tempRelation.Category == SocialRelationOwner.EnumCategory.Enmity || tempRelation.Category == SocialRelationOwner.EnumCategory.Exploitation ||
                                 tempRelation.Level != SocialRelationOwner.Instance.GetMaxLevelForCategory(tempRelation.Category)))
                            {
                                SocialRelationOwner.Instance.Log("LaunchEncounter 5 " + villagerA.Identity.FirstName + " " + villagerB.Identity.FirstName + " Grow relation positive.");
                                // For the hostile categories a positive outcome lowers the level;
                                // for the rest it raises it, applied A toward B and then B toward
                                // A.
                                if (tempRelation.Category == SocialRelationOwner.EnumCategory.Enmity || tempRelation.Category == SocialRelationOwner.EnumCategory.Exploitation)
                                {
                                    villagerA.SocialRelations.DecreaseRelation(villagerB);
                                    villagerB.SocialRelations.DecreaseRelation(villagerA, true);
                                }
                                else
                                {
                                    villagerA.SocialRelations.GrowRelation(villagerB);
                                    villagerB.SocialRelations.GrowRelation(villagerA, true);
                                }
                            }
                            else
                            {
                                // Fallback when the relation cannot improve (Matrimony, or a
                                // non-hostile category at max level): both villagers receive the
                                // same positive temporary trait.
                                SocialRelationOwner.Instance.Log("LaunchEncounter 5 " + villagerA.Identity.FirstName + " " + villagerB.Identity.FirstName + " Trait temp positive.");
                                tempTrait = SocialRelationOwner.Instance.GetRandomTraitForCategory(villagerA.SocialRelations.GetRelationWith(villagerB, SocialRelationOwner.EnumCategory.None).Category, true);
                                SocialRelationOwner.Instance.AddRelationTraitToJournal(villagerA, villagerB, tempTrait);
                                villagerA.TraitsOwner.AddTraits(new[] { tempTrait }, false, false, false, SocialRelationOwner.Instance.DisplayAddRemoveTraitInJournal);
                                villagerB.TraitsOwner.AddTraits(new[] { tempTrait }, false, false, false, SocialRelationOwner.Instance.DisplayAddRemoveTraitInJournal);
                            }
                            break;
                        case SocialRelationOwner.EnumNodeType.GrowRelationNegative:
                            // Mirror of the positive test: a negative change is allowed unless the
                            // relation is Matrimony, or is Enmity or Exploitation at max level.
                            // Non-hostile categories pass with no level check, so a negative roll
                            // always lowers them.
                            if (tempRelation.Category != SocialRelationOwner.EnumCategory.Matrimony &&
                                ((tempRelation.Category != SocialRelationOwner.EnumCategory.Enmity && tempRelation.Category != SocialRelationOwner.EnumCategory.Exploitation) ||
                                 tempRelation.Level != SocialRelationOwner.Instance.GetMaxLevelForCategory(tempRelation.Category)))
                            {
                                SocialRelationOwner.Instance.Log("LaunchEncounter 5 " + villagerA.Identity.FirstName + " " + villagerB.Identity.FirstName + " Grow relation negative.");
                                // Worsening a hostile relation raises its level, so GrowRelation
                                // and DecreaseRelation are swapped relative to the positive case.
                                if (tempRelation.Category == SocialRelationOwner.EnumCategory.Enmity || tempRelation.Category == SocialRelationOwner.EnumCategory.Exploitation)
                                {
                                    villagerA.SocialRelations.GrowRelation(villagerB);
                                    villagerB.SocialRelations.GrowRelation(villagerA, true);
                                }
                                else
                                {
                                    villagerA.SocialRelations.DecreaseRelation(villagerB);
                                    villagerB.SocialRelations.DecreaseRelation(villagerA, true);
                                }
                            }
                            else
                            {
                                // Fallback for Matrimony or a hostile relation already at max
                                // level: both villagers receive the same negative temporary trait.
                                SocialRelationOwner.Instance.Log("LaunchEncounter 5 " + villagerA.Identity.FirstName + " " + villagerB.Identity.FirstName + " Trait temp negative.");
                                tempTrait = SocialRelationOwner.Instance.GetRandomTraitForCategory(villagerA.SocialRelations.GetRelationWith(villagerB, SocialRelationOwner.EnumCategory.None).Category, false);
                                SocialRelationOwner.Instance.AddRelationTraitToJournal(villagerA, villagerB, tempTrait);
                                villagerA.TraitsOwner.AddTraits(new[] { tempTrait }, false, false, false, SocialRelationOwner.Instance.DisplayAddRemoveTraitInJournal);
                                villagerB.TraitsOwner.AddTraits(new[] { tempTrait }, false, false, false, SocialRelationOwner.Instance.DisplayAddRemoveTraitInJournal);
                            }
                            break;
                    }
                    break;
            }
        }
    }
}
