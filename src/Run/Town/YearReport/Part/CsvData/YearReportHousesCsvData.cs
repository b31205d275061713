/*
 * Year report record holding the house count and the homeless count, stored as JSON through
 * Unity's JsonUtility. InitFromJson parses into a temporary object and copies both values over.
 */
using UnityEngine;

namespace Kingdom.Run.Town.YearReport.Part.CsvData
{
    public class YearReportHousesCsvData : YearReportCsvData
    {
        [SerializeField]
        private int housesNb;

        [SerializeField]
        private int homelessNb;

        public int HousesNb => housesNb;

        public int HomelessNb => homelessNb;

        public void Init(int housesNb, int homelessNb)
        {
            this.housesNb = housesNb;
            this.homelessNb = homelessNb;
        }

        public override void InitFromJson(string json)
        {
            YearReportHousesCsvData dataFromJson = JsonUtility.FromJson<YearReportHousesCsvData>(json);

            Init(dataFromJson.housesNb, dataFromJson.homelessNb);
        }

        /// <summary>
        /// There is no list to clear, so both counts keep their values.
        /// </summary>
        public override void Reset()
        {
        }

        public override string ToJsonFormat() => JsonUtility.ToJson(this);
    }
}
