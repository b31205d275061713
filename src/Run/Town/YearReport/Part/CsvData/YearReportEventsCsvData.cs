/*
 * Year report record that lists regular and special events, with both lists serialized through
 * Unity's JsonUtility. Init replaces both lists by reference. InitFromJson parses into a temporary
 * object and hands its lists to Init. Reset creates each list if it is null, or clears it
 * otherwise, so both are usable and empty afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Town.YearReport.Part.CsvData
{
    public class YearReportEventsCsvData : YearReportCsvData
    {
        [SerializeField]
        private List<YearReportEventsPartData.YearReportEventData> regularEventsNb = new List<YearReportEventsPartData.YearReportEventData>();

        [SerializeField]
        private List<YearReportEventsPartData.YearReportEventData> specialEventsNb = new List<YearReportEventsPartData.YearReportEventData>();

        public List<YearReportEventsPartData.YearReportEventData> RegularEventsNb => regularEventsNb;

        public List<YearReportEventsPartData.YearReportEventData> SpecialEventsNb => specialEventsNb;

        /// <summary>
        /// Takes the caller's lists themselves, not copies of them; Reset on this record will then
        /// clear those same lists.
        /// </summary>
        public void Init(List<YearReportEventsPartData.YearReportEventData> regularEventsNb, List<YearReportEventsPartData.YearReportEventData> specialEventsNb)
        {
            this.regularEventsNb = regularEventsNb;
            this.specialEventsNb = specialEventsNb;
        }

        public override void InitFromJson(string json)
        {
            YearReportEventsCsvData dataFromJson = JsonUtility.FromJson<YearReportEventsCsvData>(json);

            Init(dataFromJson.RegularEventsNb, dataFromJson.SpecialEventsNb);
        }

        public override void Reset()
        {
            if (regularEventsNb == null)
            {
                regularEventsNb = new List<YearReportEventsPartData.YearReportEventData>();
            }
            else
            {
                regularEventsNb.Clear();
            }

            if (specialEventsNb == null)
            {
                specialEventsNb = new List<YearReportEventsPartData.YearReportEventData>();
            }
            else
            {
                specialEventsNb.Clear();
            }
        }

        public override string ToJsonFormat() => JsonUtility.ToJson(this);
    }
}
