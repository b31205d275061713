using Kingdom.Run.Building.Castle.Satisfaction;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Class;
using System;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.TownEvent.SpecialTrigger
{
    /// <summary>
    /// Fires when a class's satisfaction moves into the configured range: below the value when
    /// inferior, otherwise at or above it.
    /// </summary>
    public class SatisfactionValueEventTrigger : SpecialEventTrigger
    {
        #region Fields & Properties

        /// <summary>
        /// Special events will be trigger depending on this class satisfaction is reaching a certain value.
        /// </summary>
        [SerializeField] Villager.Class.Class classToTarget;

        /// <summary>
        /// If true is it strictly less than Satisfaction Value or if false greater or equal to Satisfaction Value.
        /// </summary>
        [Tooltip("If true is it strictly less than Satisfaction Value or if false greater or equal to Satisfaction Value."), SerializeField]
        bool inferior;

        /// <summary>
        /// Value to reach to trigger the special event.
        /// </summary>
        [SerializeField, Range(0, 1000)] int satisfactionValue = 1;

        /// <summary>
        /// If false it can trigger the event again even if the condition was met before.
        /// </summary>
        [Tooltip("If false it can trigger the event again even if the condition was met before."), SerializeField] bool canOnlyTriggerOnce = true;
        
        /// <summary>
        /// Resolved lazily on first use, since the castle satisfaction may not exist when the
        /// trigger is created.
        /// </summary>
        ClassSatisfaction classSatisfaction;
        ClassSatisfaction ClassSatisfaction
        {
            get
            {
                if (classSatisfaction == null)
                    classSatisfaction = TownManager.Instance.BuildingOwner.Castle.CastleSatisfaction.ClassesSatisfaction[classToTarget.Id];

                return classSatisfaction;
            }
        }

        /// <summary>
        /// Holds the last seen satisfaction, or the fake value when none has been recorded yet.
        /// </summary>
        int oldSatisfactionValue = Constants.SatisfactionFakeValue;

        #endregion

        #region Methods

        /// <inheritdoc/>
        public override void AddListener()
        {
            // Only changes toward the condition run the check; changes away just record the value,
            // so a later crossing can be seen as new.
            if (inferior)
            {
                ClassSatisfaction.OnTriedToDecreaseSatisfaction += CheckSatisfactionChanged;
                ClassSatisfaction.OnTriedToIncreaseSatisfaction += UpdateSatisfactionValue;
            }
            else
            {
                ClassSatisfaction.OnTriedToIncreaseSatisfaction += CheckSatisfactionChanged;
                ClassSatisfaction.OnTriedToDecreaseSatisfaction += UpdateSatisfactionValue;
            }
        }

        /// <inheritdoc/>
        public override void Copy(SpecialEventTrigger eventTriggerToCopy)
        {
            SatisfactionValueEventTrigger satisfactionValueEventTrigger = eventTriggerToCopy as SatisfactionValueEventTrigger;

            classToTarget = satisfactionValueEventTrigger.classToTarget;
            inferior = satisfactionValueEventTrigger.inferior;
            satisfactionValue = satisfactionValueEventTrigger.satisfactionValue;
            canOnlyTriggerOnce = satisfactionValueEventTrigger.canOnlyTriggerOnce;
        }

        /// <inheritdoc/>
        public override SpecialEventTrigger CreateInstance()
        {
            return new SatisfactionValueEventTrigger();
        }

        /// <inheritdoc/>
        public override void Init()
        {
            // Reset so a fresh trigger treats the condition as not met before.
            oldSatisfactionValue = Constants.SatisfactionFakeValue;
        }

        void CheckSatisfactionChanged()
        {
            // With satisfactionValue 50 and inferior false, a current value of 50 meets the
            // condition and 49 does not.
            bool condition = inferior ? ClassSatisfaction.CurrentValue < satisfactionValue : ClassSatisfaction.CurrentValue >= satisfactionValue;
            // The && binds before ?:, so the fake-value check guards only the inferior branch; in
            // the other branch the fake value -666 compares as below the threshold.
            bool wasConditionMet = oldSatisfactionValue != Constants.SatisfactionFakeValue && inferior ? oldSatisfactionValue < satisfactionValue : oldSatisfactionValue >= satisfactionValue;
            // Stored before the early returns so every check updates the last seen value.
            oldSatisfactionValue = ClassSatisfaction.CurrentValue;

            if (!condition)
            {
                TownManager.Instance.EventOwner.Log($"SatisfactionValueEventTrigger failed because we need the value of {classToTarget.Id} to be {(inferior ? "less" : "equal or higher")} than {satisfactionValue}.", TPLib.Log.CLogLevel.WARNING);

                return;
            }

            // With canOnlyTriggerOnce false, the event is queued on every qualifying change while
            // the condition holds.
            if(wasConditionMet && canOnlyTriggerOnce)
            {
                TownManager.Instance.EventOwner.Log("SatisfactionValueEventTrigger failed because the condition was already met before and we can trigger the event again.", TPLib.Log.CLogLevel.WARNING);

                return;
            }

            // No roles are filled; the event is queued with its slots as copied.
            SpecialEvent specialEvent = TownManager.Instance.EventOwner.CopyEvent(this.SpecialEvent) as SpecialEvent;

            TownManager.Instance.EventOwner.TryAddUpcomingEvent(specialEvent);
        }

        void UpdateSatisfactionValue()
        {
            oldSatisfactionValue = ClassSatisfaction.CurrentValue;
        }

        #endregion

        public class Constants
        {
            /// <summary>
            /// Since the special event isn't yet trigger the class is set to a fake value. This is the fake value.
            /// </summary>
            public const int SatisfactionFakeValue = -666;
        }
    }
}
