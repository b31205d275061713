namespace Kingdom.Run.Building.BuildingProduction
{
    /// <summary>
    /// A generic class to manage building production condition.
    /// It handle all logique of a building production conditioned by something that is verifying.
    /// </summary>
    [System.Serializable]
    public abstract class BuildingProductionCondition
    {
        /// <summary>Unique Id of this building production condition.</summary>
        public abstract string Id { get; }

        /// <summary>The building production condition associated to this effect.</summary>
        public BuildingProductionConditions BuildingProductionConditions { get; set; }

        /// <summary>The localized description of this condition</summary>
        public abstract string LocalizedDesc { get; }

        /// <summary>
        /// Formed from Id, so every subclass's Id needs a matching localization key.
        /// </summary>
        protected string DescriptionKey => $"Building_Condition_Description_{this.Id}";

        /// <summary> Add events to specify when the conditon must be verified.</summary>
        public abstract void AddConditionEvent();

        /// <summary> Verify the condition.</summary>
        public virtual void ApplyCondition(WorkerSlot workerSlot)
        {
            // The result is thrown away; subclasses that need to act on it override this method.
            IsConditionMet(workerSlot); // If this method return false then we do not produce. Verify the condition again to be sure.
        }

        /// <summary>Return false if this condition is not met.</summary>
        public abstract bool IsConditionMet(WorkerSlot workerSlot);

        /// <summary>Perform condition initialization.</summary>
        public virtual void Init()
        {
            // Events are added only through Init, so calling Init twice registers them twice.
            this.AddConditionEvent();
        }

        public virtual void TriggerOnCanProduceChanged()
        {
            // Notifications are suppressed while the building is not yet built.
            if (this.BuildingProductionConditions.BuildingProductionEffects.BuildingEffects.Building.IsBuilt)
                this.BuildingProductionConditions.TriggerOnCanProduceChanged();
        }

        public abstract void RefreshCondition(WorkerSlot workerSlot);
    }
}
