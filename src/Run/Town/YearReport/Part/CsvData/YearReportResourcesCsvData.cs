/*
 * Year report record of resource amounts, stored as JSON through Unity's JsonUtility. Reset
 * creates or empties the list. Init appends to that list instead of replacing it, so Reset should
 * run first to avoid mixing in older rows.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Town.YearReport.Part.CsvData
{
    public class YearReportResourcesCsvData : YearReportCsvData
    {
        [SerializeField]
        private List<CsvDataTextAndAmount> resourcesAmounts;

        public List<CsvDataTextAndAmount> ResourcesAmounts => resourcesAmounts;

        /// <summary>
        /// Appends each row to resourcesAmounts, which therefore must already exist; a record that
        /// has never been Reset has no list until one is set.
        /// </summary>
        public void Init(List<CsvDataTextAndAmount> textsAndAmounts)
        {
            for (int i = 0; i < textsAndAmounts.Count; i++)
            {
                resourcesAmounts.Add(textsAndAmounts[i]);
            }
        }

        /// <summary>
        /// The parsed rows are appended to the current list, not swapped in.
        /// </summary>
        public override void InitFromJson(string json)
        {
            YearReportResourcesCsvData dataFromJson = JsonUtility.FromJson<YearReportResourcesCsvData>(json);

            Init(dataFromJson.ResourcesAmounts);
        }

        public override void Reset()
        {
            if (resourcesAmounts == null)
            {
                resourcesAmounts = new List<CsvDataTextAndAmount>();
            }
            else
            {
                resourcesAmounts.Clear();
            }
        }

        public override string ToJsonFormat() => JsonUtility.ToJson(this);
    }
}
