/*
 * One selectable choice of an event content. Init clones the template sub-event contents and
 * effects and binds each clone to Event. TriggerEffects fires every effect, then either shows one
 * sub-event whose sub-check passes or resolves the current event through the event owner. The
 * sub-event is drawn at random by weight, or the heaviest one is taken when PickMethod is
 * Priority. Event must be assigned before Init.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Sirenix.Serialization;
using Sirenix.Utilities;
using UnityEngine;
using Framework;
using Kingdom.Application.Generic;
using Kingdom.Run.Town;
using Kingdom.Run.TownEvent.EventEffect;
using TPLib;
using TPSingleton = TPLib.TPSingleton<Kingdom.Run.Town.TownManager>;

namespace Kingdom.Run.TownEvent
{
    [Serializable]
    public class EventChoice
    {
        /// <summary>
        /// None and Weight take the same branch in TriggerEffects.
        /// </summary>
        public enum SubEventPickMethod
        {
            None = 0,
            Weight = 1,
            Priority = 2
        }

        /// <summary>
        /// Read by ShouldShowSubEventFeedback. Normal shows the feedback only when there is more
        /// than one choice, Force always shows it, and Disable never does.
        /// </summary>
        public enum SubEventFeedbackBehaviour
        {
            Normal,
            Force,
            Disable
        }

        /// <summary>
        /// A missing content or sub-check weighs 1. Comparing B to A sorts by descending weight, so
        /// weights 1, 5, 3 come out as 5, 3, 1.
        /// </summary>
        public class SubEventComparer : Comparer<EventContent>
        {
            public override int Compare(EventContent contentA, EventContent contentB)
            {
                int contentAWeight = contentA?.SubCheck?.Weight ?? 1;
                int contentBWeight = contentB?.SubCheck?.Weight ?? 1;

                return contentBWeight.CompareTo(contentAWeight);
            }
        }



        [SerializeField, SerializeReference] private EventEffect.EventEffect[] choiceEffects;
        [SerializeField, SerializeReference, Tooltip("If the choice has one or more sub-events, it will show one of these sub-event after making the choice.")] private EventContent[] choiceSubEvents;
        [SerializeField, Tooltip("Choose how we will do to choose the next sub-event from the choice. None/Weight = Randomly pick, the heavier available sub-events have more chances to drop. Priority = Pick the heavier available sub-event.")] private SubEventPickMethod refPickMethod;
        [SerializeField, Tooltip("Show the feedback of something else happened after this choice, it can be shown if we have at least one sub-event.")] private SubEventFeedbackBehaviour showSubEventFeedbackBehaviour;



        public SubEventPickMethod PickMethod => refPickMethod;
        public SubEventFeedbackBehaviour ShowSubEventFeedbackBehaviour => showSubEventFeedbackBehaviour;
        /// <summary>
        /// Runtime clones built in Init. They stay null when the template array is null.
        /// </summary>
        public EventEffect.EventEffect[] ChoiceEffects { get; private set; }
        public EventContent[] ChoiceSubEvents { get; private set; }
        public Event Event { get; set; }
        /// <summary>
        /// Reads the template array, not the runtime ChoiceEffects.
        /// </summary>
        public bool HasEffects => choiceEffects != null && choiceEffects.Length > 0;
        public bool HasEffectDescriptions => HasAtLeastOneEffectDescrition();
        public bool HasSubEvents => choiceSubEvents != null && choiceSubEvents.Length > 0;
        public bool IsTheOnlyChoice { get; set; }
        /// <summary>
        /// Normal with IsTheOnlyChoice true gives false. Normal with two or more choices gives
        /// true.
        /// </summary>
        public bool ShouldShowSubEventFeedback => showSubEventFeedbackBehaviour == SubEventFeedbackBehaviour.Force || (showSubEventFeedbackBehaviour == SubEventFeedbackBehaviour.Normal && !IsTheOnlyChoice);



        /// <summary>
        /// Shares the template arrays by reference. Init builds separate runtime clones from them.
        /// </summary>
        public void Copy(EventChoice choiceToCopy)
        {
            choiceEffects = choiceToCopy.choiceEffects;
            choiceSubEvents = choiceToCopy.choiceSubEvents;
            showSubEventFeedbackBehaviour = choiceToCopy.showSubEventFeedbackBehaviour;
            refPickMethod = choiceToCopy.refPickMethod;
        }



        /// <summary>
        /// Each sub-event clone's Init registers it in the owning event's AllSubContents, so Event
        /// must already be set.
        /// </summary>
        public void Init()
        {
            if (choiceSubEvents != null)
            {
                ChoiceSubEvents = new EventContent[choiceSubEvents.Length];
                for (int i = 0; i < ChoiceSubEvents.Length; i++)
                {
                    ChoiceSubEvents[i] = new EventContent();
                    ChoiceSubEvents[i].Copy(choiceSubEvents[i]);
                    ChoiceSubEvents[i].Event = Event;

                    ChoiceSubEvents[i].Init();
                }
            }


            if (choiceEffects != null)
            {
                ChoiceEffects = new EventEffect.EventEffect[choiceEffects.Length];
                for (int i = 0; i < ChoiceEffects.Length; i++)
                {
                    ChoiceEffects[i] = choiceEffects[i].CreateInstance();
                    ChoiceEffects[i].Copy(choiceEffects[i]);
                    ChoiceEffects[i].Event = Event;

                    ChoiceEffects[i].Init();
                }
            }
        }



        public void TriggerEffects()
        {
            if (ChoiceEffects != null)
                foreach (EventEffect.EventEffect effect in ChoiceEffects)
                    effect.TriggerEffect();


            if (ChoiceSubEvents != null && ChoiceSubEvents.Length > 0)
            {
                EventContent targetSubEvent = null;
                // A content without a sub-check always counts as valid.
                EventContent[] validSubEvents = Array.FindAll(ChoiceSubEvents, (content) => content.CanTriggerSubEvent());


                // When no sub-event qualifies, the method resolves the current event and returns.
                if (validSubEvents.Length == 0)
                {
                    TPSingleton.Instance.EventOwner.Log("Can not find any sub-event to trigger.");
                    TPSingleton.Instance.EventOwner.ResolveCurrentEvent();
                    return;
                }



                StringBuilder availableSubEventsString = new("Available sub-events are:");
                validSubEvents.ForEach((subEvent) => availableSubEventsString.Append(" " + subEvent.Id));
                availableSubEventsString.Append(". Choosing the sub-event using the sort method (" + PickMethod.ToString() + ").");
                TPSingleton.Instance.EventOwner.Log(availableSubEventsString);


                if (PickMethod == SubEventPickMethod.Priority)
                {
                    // Array.Sort is not stable, so sub-events of equal weight have no guaranteed
                    // order.
                    Array.Sort(validSubEvents, new SubEventComparer());

                    targetSubEvent = validSubEvents[0];
                }
                else
                {
                    // None and weight method.
                    Dictionary<EventContent, int> weightedSubEvents = new();
                    // A missing sub-check gives a weight of 1. Each key is a distinct clone, so
                    // Add cannot hit a duplicate.
                    validSubEvents.ForEach((subEvent) => weightedSubEvents.Add(subEvent, subEvent.SubCheck?.Weight ?? 1));


                    targetSubEvent = weightedSubEvents.PickElementWithWeight();
                }


                // If no sub-event is picked, control falls through and the event is resolved.
                if (targetSubEvent != null)
                {
                    TPSingleton.Instance.EventOwner.Log($"Triggering sub-event {targetSubEvent.Id}.");
                    targetSubEvent.ShowContent();
                    return;
                }
            }

            // Reached when the choice has no sub-events or none was picked.
            TPSingleton.Instance.EventOwner.ResolveCurrentEvent();
        }




        /// <summary>
        /// Reads the runtime effects, so it returns false before Init.
        /// </summary>
        public bool HasAtLeastOneEffectDescrition()
        {
            if (ChoiceEffects != null)
                foreach (EventEffect.EventEffect eventEffect in ChoiceEffects)
                    if (eventEffect.HasDescription)
                        return true;


            return false;
        }
    }
}
