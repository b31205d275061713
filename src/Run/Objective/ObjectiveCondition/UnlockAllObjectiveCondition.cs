/*
 * Is met when every objective that was still incomplete at Init time has been completed. Init
 * snapshots the Ids of the tracked data manager's incomplete objectives into TargetedObjectivesId.
 * Each OnObjectiveCompleted event removes the finished objective's Id and re-evaluates, and the
 * condition holds once the set is empty. The remaining Ids and the met flag are saved, and a load
 * replaces the set with the saved Ids.
 */
using Framework.Save;
using Kingdom.Run.TrackedData;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using TPLib;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    /// <summary>
    /// This <see cref="ObjectiveCondition"/> checks if every <see cref="Objective"/> has been completed, which allows each <see cref="Achievements.Achievement">Achievement</see>
    /// to be completed.
    /// </summary>
    public class UnlockAllObjectiveCondition : ObjectiveCondition, ISerializable
    {
        public HashSet<string> TargetedObjectivesId { get; protected set; }

        public override void Init()
        {
            base.Init();

            // A null set is recreated and then cleared, so each Init call rebuilds the snapshot
            // from scratch.
            this.TargetedObjectivesId = this.TargetedObjectivesId ?? new();
            this.TargetedObjectivesId.Clear();

            // Objectives already completed are left out, so with no incomplete objectives the set
            // starts empty and CheckConditionMet is true at once.
            foreach (Objective objective in TrackedDataManager.Instance.ObjectivesOwner.Objectives)
            {
                if (!objective.IsCompleted)
                    this.TargetedObjectivesId.Add(objective.Id);
            }
        }

        protected override bool CheckConditionMet()
        {
            return this.TargetedObjectivesId.Count == 0;
        }

        protected override void RegisterEvents()
        {
            TrackedDataManager.Instance.ObjectivesOwner.OnObjectiveCompleted += this.NewObjectiveCompleted;
        }

        protected override void UnregisterEvents()
        {
            TrackedDataManager.Instance.ObjectivesOwner.OnObjectiveCompleted -= this.NewObjectiveCompleted;
        }

        private bool IsObjectiveTargeted(string objectiveId)
        {
            return this.TargetedObjectivesId.Contains(objectiveId);
        }

        private void NewObjectiveCompleted(Objective objective)
        {
            if (this.IsConditionMet)
                return;

            // Completions of objectives outside the snapshot, or of an Id already removed, change
            // nothing and skip the re-evaluation.
            if (this.IsObjectiveTargeted(objective.Id))
            {
                this.TargetedObjectivesId.Remove(objective.Id);
                this.UpdateConditionProgress();
            }
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            UnlockAllObjectivesConditionSerialized unlockAllObjectiveConditionSerialized = serializedData as UnlockAllObjectivesConditionSerialized;

            this.IsConditionMet = unlockAllObjectiveConditionSerialized.IsConditionMet;

            // When the save holds no Id list, the current set is kept.
            if (unlockAllObjectiveConditionSerialized?.SavedObjectivesIds is not null)
                this.TargetedObjectivesId = new HashSet<string>(unlockAllObjectiveConditionSerialized.SavedObjectivesIds);
        }

        public override ISerializedData Serialize()
        {
            UnlockAllObjectivesConditionSerialized unlockAllObjectivesConditionSerialized = new UnlockAllObjectivesConditionSerialized
            {
                IsConditionMet = this.IsConditionMet,
                SavedObjectivesIds = this.TargetedObjectivesId?.ToArray()
            };

            return unlockAllObjectivesConditionSerialized;
        }

        public class UnlockAllObjectivesConditionSerialized : ObjectiveConditionSerialized
        {
            public string[] SavedObjectivesIds { get; set; }
        }
    }
}
