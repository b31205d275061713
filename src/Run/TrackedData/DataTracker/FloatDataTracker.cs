/*
 * Base class for a named float value that game events change and that listeners can watch.
 * Listeners join through SubscribeOnValueChanged. The first listener makes the tracker call
 * RegisterEvents, where subclasses attach to game events, and once the count falls to zero
 * UnregisterEvents detaches them. Every value change is dropped while CanRegisterData, read from
 * TrackedDataManager's DataTrackersOwner, is false. Serialize and Deserialize store and restore
 * CurrentValue, keyed by Id.
 */
using Framework.Save;
using Sirenix.OdinInspector;
using System;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.TrackedData.DataTracker
{
    public abstract class FloatDataTracker : SerializedScriptableObject, ISerializable
    {
        #region Public Fields

        /// <summary>
        /// With this on, Init subscribes a no-op listener, so the count starts at one and
        /// RegisterEvents runs without any real listener.
        /// </summary>
        [SerializeField, Tooltip("If enabled, the tracked will always be active ! (only use for debug / specific purpose)")]
        private bool isAlwaysActive;
        [SerializeField, Space]
        private string id;

        #endregion Public Fields

        /// <summary>
        /// Subclasses return a fresh instance of their own type; VillagerBornDataTracker, for
        /// example, returns CreateInstance&lt;VillagerBornDataTracker&gt;().
        /// </summary>
        public abstract FloatDataTracker CreateInstance();

        #region Properties

        public virtual string EditorOnlyDescription { get => "*set description here*"; }

        public bool CanRegisterData
        {
            get
            {
                // This is false when there is no TrackedDataManager or when it has no owner yet,
                // so trackers ignore changes until the manager's Init has run.
                if (!TPSingleton<TrackedDataManager>.Exist() || TPSingleton<TrackedDataManager>.Instance.DataTrackersOwner == null)
                    return false;

                return TPSingleton<TrackedDataManager>.Instance.DataTrackersOwner.CanRegisterData;
            }
        }

        public string Id => id;

        public virtual float CurrentValue { get; protected set; }

        /// <summary>
        /// Counts the listeners added through Subscribe and removed through Unsubscribe; crossing
        /// zero decides when RegisterEvents and UnregisterEvents run.
        /// </summary>
        public int SubscribedNb { get; protected set; }

        #endregion Properties

        #region Private & Protected Fields

        /// <summary>
        /// Starting with an empty delegate lets the event be invoked without a null check, even
        /// when nobody is subscribed.
        /// </summary>
        private event Action OnCurrentValueChanged = () => { };

        #endregion Private & Protected Fields

        #region Methods

        public virtual void Copy(FloatDataTracker trackerToCopy)
        {
            this.id = trackerToCopy.id;
        }

        /// <summary>
        /// Initialize the data tracker, reset every variable and event inside
        /// </summary>
        public virtual void Init()
        {
            // Listeners left from an earlier run are dropped here: the hooks are detached and the
            // delegate is replaced before Reset zeroes the count.
            if (SubscribedNb > 0)
            {
                UnregisterEvents();
                OnCurrentValueChanged = () => { };
            }

            Reset();

            if (isAlwaysActive)
            {
                TPSingleton<TrackedDataManager>.Instance.LogWarning(Id + " tracker has been set to be always active !", CLogLevel.CRITICAL, true, false);
                // The no-op listener keeps the count at one, and the null check in
                // SubscribeOnValueChanged does not apply to always-active trackers.
                SubscribeOnValueChanged(() => { });
            }
        }

        /// <summary>
        /// Subscribe a function that will be called on @OnCurrentValueChanged
        /// </summary>
        public void SubscribeOnValueChanged(Action subscribedFunction)
        {
            // Null is rejected only for trackers that are not always active; for an always-active
            // tracker, a null function is still counted.
            if (!isAlwaysActive && subscribedFunction == null)
            {
                TPSingleton<TrackedDataManager>.Instance.LogError(Id + " tracker has been subscribed with a null function !", CLogLevel.CRITICAL, true, true);
                return;
            }

            // Example: with two listeners the count is 2; removing one leaves 1, and the
            // game-event hooks stay attached.
            SubscribedNb++;
            OnCurrentValueChanged += subscribedFunction;

            // Hooks are attached only when the count goes from zero to one, so later subscribers
            // do not attach them again.
            if (SubscribedNb == 1)
            {
                RegisterEvents();
            }

            TPSingleton<TrackedDataManager>.Instance.Log(
                string.Format("{0} tracker subscribe, subscribed nb: {1}", Id, SubscribedNb),
                CLogLevel.VERBOSE);
        }

        /// <summary>
        /// Unsubscribe a function that would have been called on @OnCurrentValueChanged
        /// </summary>
        public void UnsubscribeOnValueChanged(Action subscribedFunction)
        {
            if (!isAlwaysActive && subscribedFunction == null)
            {
                TPSingleton<TrackedDataManager>.Instance.LogError(Id + " tracker has been trying to unsubscribe with a null function !", CLogLevel.CRITICAL, true, true);
                return;
            }

            // The count drops even if the function was never subscribed, because removing an
            // unknown delegate does nothing in C#.
            SubscribedNb--;
            OnCurrentValueChanged -= subscribedFunction;

            if (TPSingleton<TrackedDataManager>.Exist())
                TPSingleton<TrackedDataManager>.Instance.Log(
                    string.Format("{0} tracker unsubscribe, subscribed nb: {1}", Id, SubscribedNb), CLogLevel.VERBOSE);

            // Any count at or below zero detaches the hooks, so an extra unsubscribe calls
            // UnregisterEvents again.
            if (SubscribedNb <= 0)
            {
                UnregisterEvents();
            }
        }

        /// <summary>
        /// Directly change the current value and call OnCurrentValueChanged event
        /// </summary>
        protected virtual void ChangeCurrentValue(float newValue)
        {
            // While registration is closed, the value stays the same and no listener is told.
            if (!CanRegisterData)
                return;

            CurrentValue = newValue;
            OnCurrentValueChanged();
        }

        /// <summary>
        /// Increment CurrentValue by valueToAdd and call OnCurrentValueChanged event
        /// </summary>
        protected virtual void IncrementCurrentValue(float valueToAdd)
        {
            if (!CanRegisterData)
                return;

            CurrentValue += valueToAdd;
            OnCurrentValueChanged();
        }

        /// <summary>
        /// Decrement CurrentValue by valueToDecrement and call OnCurrentValueChanged event
        /// </summary>
        protected virtual void DecrementCurrentValue(float valueToDecrement)
        {
            if (!CanRegisterData)
                return;

            CurrentValue -= valueToDecrement;
            OnCurrentValueChanged();
        }

        protected void OnDestroy()
        {
            // Hooks are attached only while the count is above zero, so they are detached only
            // then.
            if (SubscribedNb > 0)
            {
                UnregisterEvents();
            }
        }

        protected virtual void RegisterEvents()
        {
            if (TPSingleton<TrackedDataManager>.Exist())
                TPSingleton<TrackedDataManager>.Instance.Log("++++ " + Id + " tracker RegisterEvents", CLogLevel.VERBOSE);
        }

        /// <summary>
        /// Leaves the listener delegate untouched; when listeners remain, Init clears the delegate
        /// before calling this.
        /// </summary>
        protected virtual void Reset()
        {
            CurrentValue = 0;
            SubscribedNb = 0;
        }

        /// <summary>
        /// Lets subclasses notify listeners without changing CurrentValue, behind the same
        /// registration check.
        /// </summary>
        protected virtual void TriggerOnCurrentValueChanged()
        {
            if (!CanRegisterData)
                return;

            OnCurrentValueChanged();
        }

        protected virtual void UnregisterEvents()
        {
            if (TPSingleton<TrackedDataManager>.Exist())
                TPSingleton<TrackedDataManager>.Instance.Log("---- " + Id + " tracker UnregisterEvents", CLogLevel.VERBOSE);
        }

        #region ISerializable

        public class FloatDataTrackerSerialized : ISerializedData
        {
            public string Id { get; set; }
            public float CurrentValue { get; set; }
        }

        public virtual ISerializedData Serialize()
        {
            return new FloatDataTrackerSerialized()
            {
                Id = this.Id,
                CurrentValue = this.CurrentValue
            };
        }

        public virtual void Deserialize(ISerializedData serializedData)
        {
            FloatDataTrackerSerialized floatDataTrackerSerialized = serializedData as FloatDataTrackerSerialized;
            // A save for another id or of another type is ignored. The restored value is set
            // directly, so listeners are not notified.
            if (floatDataTrackerSerialized != null && floatDataTrackerSerialized.Id == this.Id)
            {
                this.CurrentValue = floatDataTrackerSerialized.CurrentValue;
            }
        }

        #endregion ISerializable

        public string SurroundTextWithColor(string textToColor, string hexColor = "FFFF00")
        {
            // Wraps text in a Unity rich text color tag; for example, "abc" with the default color
            // gives "<color=#FFFF00>abc</color>".
            return "<color=#" + hexColor + ">" + textToColor + "</color>";
        }

        #endregion Methods
    }
}
