/*
 * Builds the resources section of the yearly report, listing each town resource by Id with its
 * current value. UpdateCurrentData copies a snapshot from the TownManager's resources owner into a
 * new list held by YearReportResourcesPartData. FillReportLinesFromData then writes a header, a
 * JSON form of the list and one formatted line per resource.
 */
using System.Collections.Generic;
using Kingdom.Run.Town.YearReport.Part.CsvData;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Town.YearReport.Part
{
    [CreateAssetMenu(fileName = "Year Report Resources", menuName = "Kingdom/Year Report/Part/Resources", order = 0)]
    public class YearReportResourcesPart : YearReportPart
    {
        private YearReportResourcesCsvData csvData = new YearReportResourcesCsvData();

        [SerializeField]
        private string resourceAmountTextId;

        /// <summary>
        /// Null until InitData has created the data object.
        /// </summary>
        public YearReportResourcesPartData ResourceData => Data as YearReportResourcesPartData;

        public override void CompileReportPart()
        {
            UpdateCurrentData();
            FillReportLinesFromData(ResourceData);
        }

        public override void CompileReportPartFromData(YearReportPartData data)
        {
            FillReportLinesFromData(data as YearReportResourcesPartData);
        }

        public override void Copy(YearReportPart part)
        {
            base.Copy(part);
            YearReportResourcesPart resourcesPart = part as YearReportResourcesPart;
            this.resourceAmountTextId = resourcesPart.resourceAmountTextId;
        }

        public override YearReportPart CreateInstance()
        {
            return CreateInstance<YearReportResourcesPart>();
        }

        /// <summary>
        /// Empties the lines, the stored list and the CSV helper together, so a new year starts
        /// with nothing from the old one.
        /// </summary>
        public override void ResetCurrentYearData()
        {
            ResetReportLines();
            ResourceData.ResetCurrentYearData();

            csvData.Reset();
        }

        public override void UpdateCurrentData()
        {
            // Init replaces the stored list with this new one instead of changing the old list.
            List<CsvDataTextAndAmount> newList = new List<CsvDataTextAndAmount>();

            for (int i = 0; i < TPSingleton<TownManager>.Instance.ResourcesOwner.Resources.Length; ++i)
            {
                newList.Add(new CsvDataTextAndAmount()
                {
                    Text = TPSingleton<TownManager>.Instance.ResourcesOwner.Resources[i].Id,
                    Amount = TPSingleton<TownManager>.Instance.ResourcesOwner.Resources[i].CurrentValue
                });
            }

            ResourceData.Init(Id, newList);
        }

        protected void FillReportLinesFromData(YearReportResourcesPartData data)
        {
            // For 3 resources this appends 6 lines: header, JSON, blank, the three amounts and a
            // closing blank.
            AddReportLine(TextsOwner.GetText(HeaderTextId));

            // The helper is shared across every fill, so it is reset before being given this data.
            csvData.Reset();
            csvData.Init(data.ResourcesAmounts);
            AddReportLine(csvData.ToJsonFormat());
            AddReportLine(string.Empty);

            for (int i = 0; i < data.ResourcesAmounts.Count; ++i)
            {
                AddReportLine(TextsOwner.Format(resourceAmountTextId, data.ResourcesAmounts[i].Text, data.ResourcesAmounts[i].Amount));
            }

            AddReportLine(string.Empty);
        }

        protected override void InitData()
        {
            if (Data == null)
            {
                Data = new YearReportResourcesPartData()
                {
                    Id = Id
                };
            }
        }
    }
}
