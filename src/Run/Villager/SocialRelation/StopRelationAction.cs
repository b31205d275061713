/*
 * Paid action that ends the relation between the two chosen villagers on both sides. It only
 * triggers when the main villager has a relation with the second one. When that relation is
 * Matrimony, the villagers affected by the family change are gathered first and then announced
 * through OnFamiliesSituationChanged after both sides are removed.
 */
using System;
using System.Collections.Generic;
using Kingdom.Run.Resource;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.SocialRelation
{
    [System.Serializable]
    public class StopRelationAction : RelationAction
    {
        public override bool CanTriggerAction()
        {
            if (base.CanTriggerAction() && MainVillager != null && SecondVillager != null)
            {
                // Only the main villager's side is checked; the reverse side is handled separately
                // during the trigger.
                if (MainVillager.SocialRelations.HasARelationWith(SecondVillager))
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        public override void TriggerAction()
        {
            if (CanTriggerAction())
            {
                ResourceCost.Pay();

                List<global::Kingdom.Run.Villager.Villager> villagersAffected = null;
                // Queried with EnumCategory.None; only a Matrimony result leads to collecting
                // affected villagers.
                Relation relation = MainVillager.SocialRelations.GetRelationWith(SecondVillager, SocialRelationOwner.EnumCategory.None);

                if (relation != null)
                {
                    if (relation.Category == SocialRelationOwner.EnumCategory.Matrimony)
                    {
                        // Collected before RemoveRelation runs, while the relation still exists.
                        Run.Villager.FilterBar.VillagerGroups.VillagerGroups.GetAffectedVillagers(ref villagersAffected, MainVillager, SecondVillager);
                    }
                }

                MainVillager.SocialRelations.RemoveRelation(SecondVillager, true);

                // The reverse side is removed only if it is still present after the first removal.
                if(SecondVillager.SocialRelations.HasARelationWith(MainVillager))
                {
                    SecondVillager.SocialRelations.RemoveRelation(MainVillager, true);
                }

                // The event fires only when the list was filled and is not empty; for a relation
                // other than marriage the list stays null.
                if (villagersAffected != null && villagersAffected.Count > 0)
                {
                    Run.Villager.FilterBar.VillagerGroups.VillagerGroups.OnFamiliesSituationChanged?.Invoke(villagersAffected);
                }
            }
        }
    }
}
