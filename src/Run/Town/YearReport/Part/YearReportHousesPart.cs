/*
 * Builds the housing section of the yearly report: the number of houses on the town's road and the
 * number of living villagers without a home. UpdateCurrentData reads the town through the
 * TownManager singleton and stores both counts in a YearReportHousesPartData.
 * FillReportLinesFromData turns a data object into report lines, either fresh from
 * CompileReportPart or from saved data through CompileReportPartFromData. The data class holds the
 * two counts, copies them, and moves them to and from the save format, where the houses count is
 * stored under HouseNb.
 */
using Kingdom.Run.Town.YearReport.Part.CsvData;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Town.YearReport.Part
{
    [CreateAssetMenu(fileName = "Year Report Houses", menuName = "Kingdom/Year Report/Part/Houses", order = 0)]
    public class YearReportHousesPart : YearReportPart
    {
        /// <summary>
        /// Reused on each fill; Init overwrites both counts before its JSON is taken.
        /// </summary>
        private YearReportHousesCsvData csvData = new YearReportHousesCsvData();

        [SerializeField]
        private string housesNbTextId;

        [SerializeField]
        private string homelessNbTextId;

        /// <summary>
        /// Null until InitData has run, and null when Data holds another part's data type.
        /// </summary>
        public YearReportHousesPartData HouseData => Data as YearReportHousesPartData;

        /// <summary>
        /// Takes a new snapshot of the town first, so the lines show current counts rather than the
        /// last stored ones.
        /// </summary>
        public override void CompileReportPart()
        {
            UpdateCurrentData();
            FillReportLinesFromData(HouseData);
        }

        /// <summary>
        /// Fills lines from the given data only, without reading the town or changing Data.
        /// </summary>
        public override void CompileReportPartFromData(YearReportPartData data)
        {
            FillReportLinesFromData(data as YearReportHousesPartData);
        }

        public override void Copy(YearReportPart part)
        {
            base.Copy(part);
            YearReportHousesPart housesPart = part as YearReportHousesPart;
            this.housesNbTextId = housesPart.housesNbTextId;
            this.homelessNbTextId = housesPart.homelessNbTextId;
        }

        public override YearReportPart CreateInstance()
        {
            return CreateInstance<YearReportHousesPart>();
        }

        /// <summary>
        /// Only clears the lines, because both counts are snapshots that the next UpdateCurrentData
        /// replaces and nothing builds up over a year.
        /// </summary>
        public override void ResetCurrentYearData()
        {
            ResetReportLines();
        }

        public override void UpdateCurrentData()
        {
            // A villager counts as homeless when it has no family or its family has no liveable.
            // For example, 5 villagers, one without a family and one whose family has no liveable,
            // give 2.
            int newHomelessNb = 0;
            for (int i = 0; i < TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count; ++i)
            {
                if (TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i].Family?.Liveable == null)
                    newHomelessNb++;
            }

            HouseData.Init(Id, TPSingleton<TownManager>.Instance.Road.Houses.Count, newHomelessNb);
        }

        /// <summary>
        /// Appends six lines to ReportLines, which ResetReportLines must already have created:
        /// header, the JSON of the counts, a blank, houses, homeless, and a closing blank.
        /// </summary>
        protected void FillReportLinesFromData(YearReportHousesPartData data)
        {
            csvData.Init(data.HousesNb, data.HomelessNb);

            AddReportLine(TextsOwner.GetText(HeaderTextId));
            AddReportLine(csvData.ToJsonFormat());
            AddReportLine(string.Empty);

            AddReportLine(TextsOwner.Format(housesNbTextId, data.HousesNb));
            AddReportLine(TextsOwner.Format(homelessNbTextId, data.HomelessNb));

            AddReportLine(string.Empty);
        }

        protected override void InitData()
        {
            if (Data == null)
            {
                Data = new YearReportHousesPartData()
                {
                    Id = Id
                };
            }
        }
    }

    public class YearReportHousesPartData : YearReportPartData
    {
        public int HousesNb { get; protected set; }

        public int HomelessNb { get; protected set; }

        public override YearReportPartData DeepCopy()
        {
            YearReportHousesPartData copy = new YearReportHousesPartData();
            copy.Init(Id, HousesNb, HomelessNb);

            return copy;
        }

        public void Init(string id, int housesNb, int homelessNb)
        {
            this.Id = id;
            this.HousesNb = housesNb;
            this.HomelessNb = homelessNb;
        }

        public override YearReportPartData NewInstance()
        {
            return new YearReportHousesPartData();
        }

        /// <summary>
        /// Nothing to clear here, since Init replaces both counts as a whole.
        /// </summary>
        public override void Reset()
        {
        }

        public override string DebugInfo()
        {
            return $"id: {Id}, housesNb: {HousesNb}, homelessNb: {HomelessNb}";
        }

        public override Framework.Save.ISerializedData Serialize()
        {
            YearReportHousesPartDataSerialized data = new YearReportHousesPartDataSerialized()
            {
                Id = this.Id,
                HomelessNb = this.HomelessNb,
                HouseNb = this.HousesNb
            };

            return data;
        }

        public override void Deserialize(Framework.Save.ISerializedData serializedData)
        {
            YearReportHousesPartDataSerialized data = serializedData as YearReportHousesPartDataSerialized;
            
            // Any other serialized type is ignored, and the current values stay.
            if (data != null)
            {
                this.Id = data.Id;
                this.HomelessNb = data.HomelessNb;
                this.HousesNb = data.HouseNb;
            }
        }


        public class YearReportHousesPartDataSerialized : YearReportPartData.YearReportPartDataSerialized
        {
            public int HomelessNb { get; set; }

            public int HouseNb { get; set; }

            public override YearReportPartData CreateInstance()
            {
                return new YearReportHousesPartData();
            }
        }
    }
}
