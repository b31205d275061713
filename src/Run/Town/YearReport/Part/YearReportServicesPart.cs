/*
 * Builds the services section of the yearly report, listing each town service by Id with its
 * current value. UpdateCurrentData copies a snapshot from the TownManager's services owner into a
 * new list held by YearReportServicesPartData. FillReportLinesFromData then writes a header, a
 * JSON form of the list and one formatted line per service.
 */
using System.Collections.Generic;
using Kingdom.Run.Town.YearReport.Part.CsvData;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Town.YearReport.Part
{
    [CreateAssetMenu(fileName = "Year Report Services", menuName = "Kingdom/Year Report/Part/Services", order = 0)]
    public class YearReportServicesPart : YearReportPart
    {
        private YearReportServicesCsvData csvData = new YearReportServicesCsvData();

        [SerializeField]
        private string serviceAmountTextId;

        /// <summary>
        /// Null until InitData has created the data object.
        /// </summary>
        public YearReportServicesPartData ServiceData => Data as YearReportServicesPartData;

        public override void CompileReportPart()
        {
            UpdateCurrentData();
            FillReportLinesFromData(ServiceData);
        }

        public override void CompileReportPartFromData(YearReportPartData data)
        {
            FillReportLinesFromData(data as YearReportServicesPartData);
        }

        public override void Copy(YearReportPart part)
        {
            base.Copy(part);
            YearReportServicesPart servicePart = part as YearReportServicesPart;
            this.serviceAmountTextId = servicePart.serviceAmountTextId;
        }

        public override YearReportPart CreateInstance()
        {
            return CreateInstance<YearReportServicesPart>();
        }

        /// <summary>
        /// Empties the lines, the stored list and the CSV helper together, so a new year starts
        /// with nothing from the old one.
        /// </summary>
        public override void ResetCurrentYearData()
        {
            ResetReportLines();
            ServiceData.ResetCurrentYearData();

            csvData.Reset();
        }

        public override void UpdateCurrentData()
        {
            // Init replaces the stored list with this new one instead of changing the old list.
            List<CsvDataTextAndAmount> newList = new List<CsvDataTextAndAmount>();

            for (int i = 0; i < TPSingleton<TownManager>.Instance.ServicesOwner.Services.Length; ++i)
            {
                newList.Add(new CsvDataTextAndAmount()
                {
                    Text = TPSingleton<TownManager>.Instance.ServicesOwner.Services[i].Id,
                    Amount = TPSingleton<TownManager>.Instance.ServicesOwner.Services[i].CurrentValue
                });
            }

            ServiceData.Init(Id, newList);
        }

        protected void FillReportLinesFromData(YearReportServicesPartData data)
        {
            // For 4 services this appends 7 lines: header, JSON, blank, the four amounts and a
            // closing blank.
            AddReportLine(TextsOwner.GetText(HeaderTextId));

            // The helper is shared across every fill, so it is reset before being given this data.
            csvData.Reset();
            csvData.Init(data.ServicesAmounts);
            AddReportLine(csvData.ToJsonFormat());
            AddReportLine(string.Empty);

            for (int i = 0; i < data.ServicesAmounts.Count; ++i)
            {
                AddReportLine(TextsOwner.Format(serviceAmountTextId, data.ServicesAmounts[i].Text, data.ServicesAmounts[i].Amount));
            }

            AddReportLine(string.Empty);
        }

        protected override void InitData()
        {
            if (Data == null)
            {
                Data = new YearReportServicesPartData()
                {
                    Id = Id
                };
            }
        }
    }
}
