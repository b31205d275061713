/*
 * Tracks one temporary value change on a service and takes it back when its duration in days runs
 * out. SetModifier records the value and duration and subscribes to the day-passing and restart
 * events. UpdateTimerToday counts down, and at zero ResetModifier subtracts the value from the
 * service through ChangeValue and unsubscribes. A restart only unsubscribes and leaves the value
 * in place.
 */
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Timing;
using Newtonsoft.Json;
using TPLib;

namespace Kingdom.Run.Service
{
    public class ServiceModifier : ISerializable
    {
        #region Fields

        private Service linkedService;
        private float valueToAdd;

        #endregion

        #region Properties

        /// <summary>
        /// -1 means no countdown: UpdateTimerToday ignores it, and a later SetModifier does not
        /// revert the earlier value.
        /// </summary>
        public int Duration { get; private set; } = -1;

        #endregion

        #region Monobehaviours

        public ServiceModifier(Service linkedService)
        {
            this.linkedService = linkedService;
        }

        private void OnDestroy()
        {
            TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= UpdateTimerToday;
            TPSingleton<SceneLoader>.Instance.OnRestart -= CheckOnRestart;
        }

        #endregion

        /// <summary>
        /// Only records the value and does not add it to the service; ResetModifier later subtracts
        /// it.
        /// </summary>
        public void SetModifier(float valueToAdd, int duration = -1)
        {
            // A modifier that is still running is reverted before it is replaced, so setting 5 for
            // 3 days and then 2 for 4 days removes the 5 first.
            if (Duration != -1) ResetModifier();
            this.valueToAdd = valueToAdd;
            Duration = duration;
            // Removing before adding keeps exactly one subscription per event when SetModifier is
            // called again.
            TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= UpdateTimerToday;
            TPSingleton<SceneLoader>.Instance.OnRestart -= CheckOnRestart;
            TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed += UpdateTimerToday;
            TPSingleton<SceneLoader>.Instance.OnRestart += CheckOnRestart;
        }

        private void ResetModifier()
        {
            linkedService.ChangeValue(-valueToAdd, "Event");

            valueToAdd = 0f;
            Duration = -1;
            TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= UpdateTimerToday;
            TPSingleton<SceneLoader>.Instance.OnRestart -= CheckOnRestart;
        }

        private void UpdateTimerToday(int daysPassed)
        {
            if (Duration <= 0) return;

            Duration -= daysPassed;

            // Duration 3 with 2 days passing leaves 1; 2 more days give -1, and the value is
            // removed.
            if (Duration <= 0) ResetModifier();

            // Runs on every counted notification, whether or not the modifier expired, so the
            // tooltip can reflect the remaining duration.
            linkedService.TriggerRefreshTooltip();
        }

        private void CheckOnRestart()
        {
            TPSingleton<SceneLoader>.Instance.OnRestart -= CheckOnRestart;
            TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= UpdateTimerToday;
        }

        #region Save

        public void Deserialize(ISerializedData serializedData)
        {
            // Loading goes back through SetModifier, so the countdown resumes from the saved
            // remaining duration.
            if (serializedData is ServiceModifierSerialized serviceModifierSerialized)
                SetModifier(serviceModifierSerialized.ValueToAdd, serviceModifierSerialized.Duration);
        }

        public ISerializedData Serialize()
        {
            return new ServiceModifierSerialized
            {
                ValueToAdd = valueToAdd,
                Duration = Duration,
            };
        }

        public class ServiceModifierSerialized : ISerializedData
        {
            #region Properties

            public float ValueToAdd { get; set; }

            public int Duration { get; set; }

            #endregion
        }

        #endregion
    }
}
