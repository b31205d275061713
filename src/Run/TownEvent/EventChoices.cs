/*
 * Holds the choices of one event content. Init clones each template choice, binds it to Event and
 * marks it when it is the only choice. Choose runs the effects of the choice at the given index.
 */
using UnityEngine;

namespace Kingdom.Run.TownEvent
{
    public class EventChoices
    {
        [SerializeField, SerializeReference] private EventChoice[] choices;



        public EventChoice[] Choices { get; private set; }
        public Event Event { get; set; }



        /// <summary>
        /// choiceIndex must be within Choices, or the indexing throws.
        /// </summary>
        public void Choose(int choiceIndex)
        {
            Choices[choiceIndex].TriggerEffects();
        }



        public void Copy(EventChoices choicesToCopy)
        {
            choices = choicesToCopy.choices;
        }



        public void Init()
        {
            Choices = new EventChoice[choices.Length];
            for (int i = 0; i < Choices.Length; i++)
            {
                Choices[i] = new EventChoice();
                Choices[i].Copy(choices[i]);
                Choices[i].Event = Event;
                Choices[i].IsTheOnlyChoice = Choices.Length == 1;

                Choices[i].Init();
            }
        }
    }
}
