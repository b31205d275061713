/*
 * Counts town events as they are triggered, splitting them into special and regular counts in
 * YearReportEventsPartData. It renders them as a header, a JSON line built from both event lists,
 * and a line with the combined total. AddListeners and RemoveListeners must be called in pairs,
 * and InitData must have created Data before events arrive.
 */
using TPLib;
using UnityEngine;

using Kingdom.Run.TownEvent;
using Event = Kingdom.Run.TownEvent.Event;

namespace Kingdom.Run.Town.YearReport.Part
{
    [CreateAssetMenu(fileName = "Year Report Events", menuName = "Kingdom/Year Report/Part/Events")]
    /// <summary>
    /// Part of the report about the events in the year
    /// </summary>
    public class YearReportEventsPart : YearReportPart
    {
        /// <summary>
        /// This format id receives a single value: the sum of the regular and special event totals.
        /// </summary>
        [SerializeField] private string totalEventsTextId = default;

        public YearReportEventsPartData EventData
        {
            get { return Data as YearReportEventsPartData; }
        }

        public override void AddListeners()
        {
            // Adding the handler twice would make every event count twice.
            EventOwner.OnEventTriggered += AddEventTriggered;
        }

        public override void CompileReportPart()
        {            
            // Event counts come only from the handler, so UpdateCurrentData has nothing to
            // refresh. The call is kept for symmetry with the other parts.
            UpdateCurrentData();
            FillReportLinesFromData(EventData);
        }

        public override void CompileReportPartFromData(YearReportPartData data)
        {
            // Expects a YearReportEventsPartData and renders it without any refresh.
            FillReportLinesFromData(data as YearReportEventsPartData);
        }

        public override void Copy(YearReportPart part)
        {
            base.Copy(part);

            // The cast assumes part is a YearReportEventsPart. Only the text id is copied after
            // the base fields.
            YearReportEventsPart copyPart = part as YearReportEventsPart;
            totalEventsTextId = copyPart.totalEventsTextId;
        }

        public override YearReportPart CreateInstance()
        {
            return CreateInstance<YearReportEventsPart>();
        }

        public override void RemoveListeners()
        {
            EventOwner.OnEventTriggered -= AddEventTriggered;
        }

        public override void ResetAllYearsData()
        {
            EventData.ResetAllYearsData();            
        }

        public override void ResetCurrentYearData()
        {
            // Rendered lines are cleared before the counts.
            ResetReportLines();
            EventData.ResetCurrentYearData();
        }

        public override void UpdateCurrentData()
        {
            
        }

        protected void AddEventTriggered(Event eventTriggered)
        {
            // Instances of SpecialEvent go to the special list and every other event goes to the
            // regular list. Within each list, counts are grouped by event Id.
            if(eventTriggered is SpecialEvent)
            {
                EventData.SpecialEventsAmounts.IncrementEventTriggered(eventTriggered);
            }
            else
            {
                EventData.RegularEventsAmounts.IncrementEventTriggered(eventTriggered);
            }          
        }

        /// <summary>
        /// A single instance is reused and re-initialised on every render.
        /// </summary>
        private CsvData.YearReportEventsCsvData csvData = new CsvData.YearReportEventsCsvData();

        protected void FillReportLinesFromData(YearReportEventsPartData data)
        {
            // The CSV data receives the live event lists from data, not copies.
            csvData.Init(data.RegularEventsAmounts.Events, data.SpecialEventsAmounts.Events);          

            AddReportLine(TextsOwner.GetText(HeaderTextId));

            AddReportLine(csvData.ToJsonFormat());

            AddReportLine(string.Empty);
            AddReportLine(TextsOwner.Format(totalEventsTextId, data.RegularEventsAmounts.TotalEventsAmount + data.SpecialEventsAmounts.TotalEventsAmount));                        

            AddReportLine(string.Empty);
        }

        protected override void InitData()
        {
            // Data is created only when missing, so existing or loaded data is kept. The part's Id
            // is copied into it.
            if(Data == null)
            {
                Data = new YearReportEventsPartData()
                {
                    Id = Id
                };
            }
        }
    }
}
