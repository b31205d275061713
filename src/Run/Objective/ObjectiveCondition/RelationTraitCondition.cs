/*
 * Watches every relation change between villagers and is met once the relation that just changed
 * carries the configured trait, compared by Id. The flag is recomputed on each change until the
 * condition is met; after that the handler returns early.
 */
using Framework.Save;
using Kingdom.Run.Villager.SocialRelation;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    /// <summary>
    /// This <see cref="ObjectiveCondition"/> checks for a <see cref="Relation"/> trait existing.
    /// </summary>
    public class RelationTraitCondition : ObjectiveCondition
    {
        [SerializeField]
        private RelationTrait trackedRelationTrait = default;

        private bool foundRelationTrait = false;

        protected override bool CheckConditionMet()
        {
            return this.foundRelationTrait;
        }

        protected override void RegisterEvents()
        {
            Relation.OnARelationChanged += ARelationChanged;
        }

        protected override void UnregisterEvents()
        {
            Relation.OnARelationChanged -= ARelationChanged;
        }

        private void ARelationChanged(Villager.Villager villagerA, Villager.Villager villagerB)
        {
            if (this.IsConditionMet)
                return;

            Relation relation = villagerA.SocialRelations.GetRelationWith(villagerB);
            // Reads the relation from villagerA's side. A relation with no current trait yields
            // null, which never equals the tracked Id, and a change on a different relation sets
            // the flag back to false.
            this.foundRelationTrait = relation.GetCurrentTrait()?.Id == this.trackedRelationTrait.Id;

            UpdateConditionProgress();
        }
    }
}
