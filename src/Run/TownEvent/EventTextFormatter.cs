/*
 * Replaces actor placeholders in event text with the villagers in Event's slots. Format borrows a
 * pooled list from TextFormattingManager, fills it through GetTextActors with one entry per slot,
 * formats the text, then releases the list.
 */
using Kingdom.Application.Localisation;
using Kingdom.Application.Localisation.TextFormatting;
using System.Collections.Generic;
using TPLib;

namespace Kingdom.Run.TownEvent
{
    public class EventTextFormatter
    {
        public Event Event
        {
            get;
            set;
        }

        public string Format(string stringToFormat)
        {
            TextFormattingManager.PooledListOfActors list = TPSingleton<TextFormattingManager>.Instance.GetPooledListOfActorAndData();
            stringToFormat = TPSingleton<TextFormattingManager>.Instance.TextFormatter.Format(stringToFormat, 
                GetTextActors(list.ActorsData));
            
            list.Release();
            return stringToFormat;
        }

        /// <summary>
        /// Appends to the given list without clearing it. Event must be set, and each slot's
        /// villager is passed on as it is, null included.
        /// </summary>
        public List<TextFormatterTextActorAndData> GetTextActors(List<TextFormatterTextActorAndData> listToReturn)
        {
            foreach(var slot in Event.Slots)
            {
                listToReturn.Add(TPSingleton<TextFormattingManager>.Instance.GetPooledActorAndData(slot.Key, slot.Value.Villager));
            }
            return listToReturn;
        }
    }
}
