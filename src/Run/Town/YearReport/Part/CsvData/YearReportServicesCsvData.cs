/*
 * Year report record of service amounts, stored as JSON through Unity's JsonUtility. Reset creates
 * or empties the list. Init appends rows rather than replacing them, so Reset should run first to
 * avoid keeping older rows.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Town.YearReport.Part.CsvData
{
    public class YearReportServicesCsvData : YearReportCsvData
    {
        [SerializeField]
        private List<CsvDataTextAndAmount> servicesAmounts;

        public List<CsvDataTextAndAmount> ServicesAmounts => servicesAmounts;

        /// <summary>
        /// Appends each row to servicesAmounts, which must already exist; a record that has never
        /// been Reset can have a null list here.
        /// </summary>
        public void Init(List<CsvDataTextAndAmount> textsAndAmounts)
        {
            for (int i = 0; i < textsAndAmounts.Count; i++)
            {
                servicesAmounts.Add(textsAndAmounts[i]);
            }
        }

        /// <summary>
        /// The parsed rows are added after any rows already present.
        /// </summary>
        public override void InitFromJson(string json)
        {
            YearReportServicesCsvData dataFromJson = JsonUtility.FromJson<YearReportServicesCsvData>(json);

            Init(dataFromJson.ServicesAmounts);
        }

        public override void Reset()
        {
            if (servicesAmounts == null)
            {
                servicesAmounts = new List<CsvDataTextAndAmount>();
            }
            else
            {
                servicesAmounts.Clear();
            }
        }

        public override string ToJsonFormat() => JsonUtility.ToJson(this);
    }
}
