/*
 * Stores event counts for the year report in two YearReportMultipleEventData lists, one for
 * regular events and one for special events, each holding one id, name and amount entry per event.
 * Counts grow one trigger at a time through IncrementEventTriggered, and TotalEventsAmount sums a
 * list on demand. ResetCurrentYearData empties both lists, and no all-years counts are kept in
 * this class. DeepCopy copies every entry, while Init, Serialize and Deserialize pass the list
 * objects through as references.
 */
using System;
using System.Collections.Generic;
using Framework.Save;

using Kingdom.Run.TownEvent;
using UnityEngine;
using Event = Kingdom.Run.TownEvent.Event;

namespace Kingdom.Run.Town.YearReport.Part
{
    /// <summary>
    /// Events data to save
    /// </summary>
    public class YearReportEventsPartData : YearReportPartData
    {
        
        public YearReportMultipleEventData RegularEventsAmounts { get; set; } = new YearReportMultipleEventData();

        public YearReportMultipleEventData SpecialEventsAmounts { get; set; } = new YearReportMultipleEventData();       

        /// <summary>
        /// Class for the report on events (regular or special)
        /// </summary>
        [Serializable]
        public class YearReportEventData
        {
            /// <summary>
            /// These private fields are marked for Unity serialization, and the properties below
            /// read and write them directly.
            /// </summary>
            [SerializeField] private string id = string.Empty;
            [SerializeField] private string name = string.Empty;
            [SerializeField] private int amount = default;

            public string Id { get => id; set => id = value; }
            public string Name { get => name; set => name = value; }

            public int Amount { get => amount; set => amount = value; }

            public YearReportEventData DeepCopy()
            {
                return new YearReportEventData()
                {
                    Id = Id,
                    Name = Name,
                    Amount = Amount
                };
            }
        }

        /// <summary>
        /// Class for the report on events (regular or special)
        /// </summary>
        public class YearReportMultipleEventData
        {
            public List<YearReportEventData> Events { get; set; } = new List<YearReportEventData>();

            /// <summary>
            /// Recomputed on every read by summing Amount over the list. An empty list gives 0.
            /// </summary>
            public int TotalEventsAmount
            {
                get
                {
                    if(Events.Count == 0)
                    {
                        return 0;
                    }

                    int count = 0;
                    for (int i = 0; i < Events.Count; i++)
                    {
                        count += Events[i].Amount;
                    }

                    return count;
                }
            }

            public YearReportMultipleEventData DeepCopy()
            {
                YearReportMultipleEventData copy = new YearReportMultipleEventData();
                for (int i = 0; i < Events.Count; i++)
                {
                    copy.Events.Add(Events[i].DeepCopy());
                }

                return copy;
            }

            /// <summary>
            /// For example, with A at 2, triggering A makes it 3, while triggering a new event B
            /// appends B at 1. Name is taken from the event on its first trigger only.
            /// </summary>
            public void IncrementEventTriggered(Event eventToAdd)
            {
                // A null list, for example from loaded data, is recreated before counting.
                if (Events == null)
                {
                    Events = new List<YearReportEventData>();
                }

                bool isFound = false;
                for (int i = 0; i < Events.Count; i++)
                {
                    if (Events[i].Id == eventToAdd.Id)
                    {
                        isFound = true;
                        Events[i].Amount++;
                    }
                }

                if (isFound == false)
                {
                    Events.Add(new YearReportEventData()
                    {
                        Id = eventToAdd.Id,
                        Name = eventToAdd.name,
                        Amount = 1
                    });
                }
            }

            public void Reset()
            {
                Events.Clear();
            }
        }


        /// <summary>
        /// Both lists are copied entry by entry, so the result shares no entries with this object.
        /// </summary>
        public override YearReportPartData DeepCopy()
        {
            return new YearReportEventsPartData()
            {
                Id = Id,
                RegularEventsAmounts = RegularEventsAmounts.DeepCopy(),
                SpecialEventsAmounts = SpecialEventsAmounts.DeepCopy()
            };
        }

        /// <summary>
        /// Assigns the given lists without copying them.
        /// </summary>
        public void Init(string id, YearReportMultipleEventData regularEventsAmounts, YearReportMultipleEventData specialEventsAmounts)
        {
            Id = id;
            RegularEventsAmounts = regularEventsAmounts;
            SpecialEventsAmounts = specialEventsAmounts;
        }

        public override YearReportPartData NewInstance()
        {
            return new YearReportEventsPartData();
        }
        

        public override void Reset()
        {

        }

        /// <summary>
        /// Both lists are emptied. Since this class keeps no all-years counts, event history does
        /// not outlast a current-year reset.
        /// </summary>
        public override void ResetCurrentYearData()
        {
            RegularEventsAmounts.Reset();
            SpecialEventsAmounts.Reset();
        }
        
        public override string DebugInfo()
        {          
            string debug = string.Empty;

            debug = "id: " + Id + ", regular events";
            for (int i = 0; i < RegularEventsAmounts.Events.Count; i++)
            {
                debug += string.Format("\n id: {0}, name: {1} ,amount: {2}", RegularEventsAmounts.Events[i].Id, RegularEventsAmounts.Events[i].Name, RegularEventsAmounts.Events[i].Amount);
            }

            debug += "\nspecial events";
            for (int i = 0; i < SpecialEventsAmounts.Events.Count; i++)
            {
                debug += string.Format("\n id: {0}, name: {1} ,amount: {2}", SpecialEventsAmounts.Events[i].Id, SpecialEventsAmounts.Events[i].Name, SpecialEventsAmounts.Events[i].Amount);
            }               
            
            return debug;
        }       

        public override ISerializedData Serialize()
        {
            // The serialized object receives the same list objects, not copies.
            return new YearReportEventsPartDataSerialized()
            {
                Id = Id,

                RegularEventsAmounts = RegularEventsAmounts,
                SpecialEventsAmounts = SpecialEventsAmounts
            };
        }

        public class YearReportEventsPartDataSerialized : YearReportPartData.YearReportPartDataSerialized
        {
            public YearReportMultipleEventData RegularEventsAmounts { get; set; }

            public YearReportMultipleEventData SpecialEventsAmounts { get; set; }

            public override YearReportPartData CreateInstance()
            {
                return new YearReportEventsPartData();
            }
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            // Input of any other serialized type leaves this object unchanged. Saved lists are
            // assigned directly.
            var loadSerializedData = serializedData as YearReportEventsPartDataSerialized;
            if (loadSerializedData != null)
            {
                Id = loadSerializedData.Id;

                RegularEventsAmounts = loadSerializedData.RegularEventsAmounts;
                SpecialEventsAmounts = loadSerializedData.SpecialEventsAmounts;
            }
        }
    }
}
