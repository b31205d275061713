/*
 * Makes an event fire from a game signal by way of a trigger object. Init clones the serialized
 * trigger template into a runtime trigger. StartListen then links that trigger back to this event
 * and subscribes it. When the signal arrives, the trigger copies this event and hands the copy to
 * the town's event owner. CanTriggerEvent adds a random roll ahead of the base checks. Init must
 * run before StartListen, because StartListen uses the trigger that Init creates.
 */
using Kingdom.Run.TownEvent.SpecialTrigger;
using System;
using UnityEngine;

namespace Kingdom.Run.TownEvent
{
    [CreateAssetMenu(fileName = "Special Event 01", menuName = "Kingdom/Event/SpecialEvent", order = 0)]
    public class SpecialEvent : Event
    {
        #region Fields & Properties

        /// <summary>
        /// Chances to trigger the special event.
        /// </summary>
        [SerializeField, Range(0f, 1f)] float specialEventTriggerChances = 1f;

        /// <summary>
        /// How to trigger the special event.
        /// </summary>
        [SerializeField] SpecialEventTrigger specialEventTrigger;
        /// <inheritdoc cref="specialEventTrigger"/>
        public SpecialEventTrigger SpecialEventTrigger { get; protected set; }

        #endregion

        #region Methods

        /// <inheritdoc/>
        public override bool CanTriggerEvent()
        {
            // A roll below the chance passes: with 0.25, a roll of 0.1 passes and 0.6 fails; with
            // 0 no roll can pass.
            bool canTriggerEvent = UnityEngine.Random.Range(0f, 1f) < specialEventTriggerChances;

            // The base checks run only when the roll has passed, because && stops at a false left
            // side.
            return canTriggerEvent && base.CanTriggerEvent();
        }

        /// <inheritdoc/>
        public override void Copy(Event eventToCopy)
        {
            base.Copy(eventToCopy);

            // eventToCopy must be a SpecialEvent; any other type gives null here and the next line
            // throws a NullReferenceException.
            SpecialEvent specialEventCopy = eventToCopy as SpecialEvent;

            specialEventTriggerChances = specialEventCopy.specialEventTriggerChances;
            // Only the template reference is shared. The runtime SpecialEventTrigger property is
            // left alone, so each copy builds its own trigger when its Init runs.
            specialEventTrigger = specialEventCopy.specialEventTrigger;
        }

        /// <inheritdoc/>
        public override Event CreateInstance()
        {
            return CreateInstance<SpecialEvent>();
        }

        /// <inheritdoc/>
        public override void Init()
        {
            base.Init();

            // Builds a new trigger of the template's own concrete type and copies its settings
            // into it. Runtime state, such as the back-reference set in StartListen, then lands on
            // this instance and not on the shared template.
            SpecialEventTrigger = specialEventTrigger.CreateInstance();
            SpecialEventTrigger.Copy(specialEventTrigger);
            SpecialEventTrigger.Init();
        }

        /// <summary>
        /// Links the trigger to this special event and starts listening.
        /// </summary>
        public void StartListen()
        {
            // Set before subscribing, since every handler copies this.SpecialEvent when its signal
            // fires.
            SpecialEventTrigger.SpecialEvent = this;

            SpecialEventTrigger.AddListener();
        }

        #endregion
    }
}
