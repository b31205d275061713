/*
 * One screen of an event, either the root content or a sub-event. Copy takes the template fields
 * by reference. Init registers the content with its event, clones its choices and optional
 * sub-check, and creates a text formatter bound to the event. ShowContent hands the content to the
 * event popup and refreshes it.
 */
using System.Collections.Generic;
using Kingdom.Application.Generic;
using Kingdom.Run.TownEvent.EventPopup;
using UnityEngine;
using TPLib;
using TPSingleton = TPLib.TPSingleton<Kingdom.Application.Generic.UILinker>;

namespace Kingdom.Run.TownEvent
{
    [System.Serializable]
    public class EventContent
    {
        [SerializeField] private string id;
        [SerializeField, SerializeReference, Tooltip("If the sub-check is null it will always considered as valid with a default weight of 1.")] private EventSubCheck refSubCheck;
        [SerializeField] private EventContentLayout layout;
        [SerializeField] private List<ActorId> actorIdToExcludeFromLayout;
        [SerializeField, System.Obsolete] private Sprite bgUsed;
        [SerializeField, Tooltip("The background used for this content, if null the layout will hide its background.")] private EventBackground eventBgPrefab;
        [SerializeField, SerializeReference] EventChoices eventChoices;



        public EventChoices EventChoices { get; private set; }
        public EventTextFormatter Formatter { get; private set; }
        /// <summary>
        /// Built from the id, so an id of Fire gives Event_Description_Fire.
        /// </summary>
        public string DescriptionLocaKey => "Event_Description_" + Id;
        public Event Event { get; set; }
        public string Id => id;
        public EventContentLayout Layout => layout;
        public List<ActorId> ActorIdToExcludeFromLayout => actorIdToExcludeFromLayout;
        public EventSubCheck SubCheck { get; private set; }
        public string TitleLocaKey => "Event_Title_" + Id;
        public EventBackground EventBgPrefab => eventBgPrefab;



        /// <summary>
        /// A content without a sub-check is always valid.
        /// </summary>
        public bool CanTriggerSubEvent() => SubCheck == null || SubCheck.IsCheckValid();



        public void Copy(EventContent contentToCopy)
        {
            id = contentToCopy.id;
            layout = contentToCopy.layout;
            actorIdToExcludeFromLayout = contentToCopy.actorIdToExcludeFromLayout;
            eventChoices = contentToCopy.eventChoices;

            bgUsed = contentToCopy.bgUsed;


            refSubCheck = contentToCopy.refSubCheck;

            eventBgPrefab = contentToCopy.eventBgPrefab;
        }



        /// <summary>
        /// Event must be set first, because registration and every clone below use it. A duplicate
        /// id is only logged, and initialization still continues.
        /// </summary>
        public void Init()
        {
            Event.AddSubContentReference(this);

            EventChoices = new EventChoices();
            EventChoices.Copy(eventChoices);
            EventChoices.Event = Event;
            EventChoices.Init();


            // Without a template sub-check, SubCheck stays null and the content counts as always
            // valid.
            if (refSubCheck != null)
            {
                SubCheck = new EventSubCheck();
                SubCheck.Copy(refSubCheck);
                SubCheck.LinkedEvent = Event;
                SubCheck.LinkedContentId = Id;

                SubCheck.Init();
            }


            Formatter = new EventTextFormatter()
            {
                Event = Event
            };
        }



        public void ShowContent()
        {
            TPSingleton.Instance.EventPopup.ChangeContent(this);
            TPSingleton.Instance.EventPopup.Refresh();
        }
    }
}
