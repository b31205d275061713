/*
 * Records the ids of buildings completed while its listeners are attached and turns them into
 * report text lines. Each Building.OnBuildingBuilt event appends the building's Id to the part's
 * data. Compiling, from either the live data or saved data, refills the CSV helper and then emits
 * several lines: the header, the helper's JSON output, a total count line, and one line per
 * building, with texts resolved through the texts owner. ResetCurrentYearData clears only the
 * report lines and the CSV helper; the built list is emptied only by ResetAllYearsData.
 */
using Kingdom.Run.Building;
using Kingdom.Run.Town.YearReport.Part.CsvData;
using UnityEngine;

namespace Kingdom.Run.Town.YearReport.Part
{
    [CreateAssetMenu(fileName = "Year Report Buildings", menuName = "Kingdom/Year Report/Part/Buildings", order = 0)]
    public class YearReportBuildingsPart : YearReportPart
    {
        #region Nested types
        #endregion

        #region Constants
        #endregion

        #region Editor variables
        /// <summary>
        /// Format key that receives the number of buildings as its first parameter.
        /// </summary>
        [SerializeField]
        private string totalBuildingsTextId = null;
        /// <summary>
        /// Format key applied once per building, with the building id as its parameter.
        /// </summary>
        [SerializeField]
        private string buildingBuiltTextId = null;
        #endregion

        #region Members
        /// <summary>
        /// A single helper is reused for every compilation and is reset before each fill.
        /// </summary>
        YearReportBuildingsCsvData csvData = new YearReportBuildingsCsvData();
        #endregion

        #region Properties

        /// <summary>
        /// Returns null until InitData has created the data, or if Data holds another type.
        /// </summary>
        public YearReportBuildingsPartData BuildingData
        {
            get { return Data as YearReportBuildingsPartData; }
        }
        #endregion

        #region Unity methods
        #endregion

        #region Public methods

        /// <summary>
        /// Adds the needed listeners
        /// </summary>
        public override void AddListeners()
        {
            // The event is static, so it holds a reference to this instance until RemoveListeners
            // detaches the handler.
            Kingdom.Run.Building.Building.OnBuildingBuilt += AddBuildingBuilt;
        }

        /// <summary>
        /// Adds the report lines from the data to the list
        /// </summary>
        public override void CompileReportPart()
        {
            // UpdateCurrentData does nothing in this part, so the lines come from what the
            // building events have already recorded.
            UpdateCurrentData();
            FillReportLinesFromData(BuildingData);
        }

        public override void CompileReportPartFromData(YearReportPartData data)
        {
            // Saved data must be the buildings data type for its list to be read.
            FillReportLinesFromData(data as YearReportBuildingsPartData);
        }

        public override void Copy(YearReportPart part)
        {
            base.Copy(part);

            // The base class copies the shared settings first; only the two text keys are specific
            // to this part.
            YearReportBuildingsPart origin = part as YearReportBuildingsPart;

            totalBuildingsTextId = origin.totalBuildingsTextId;
            buildingBuiltTextId = origin.buildingBuiltTextId;
        }

        public override YearReportPart CreateInstance()
        {
            // Creates an empty instance of this type; the owner fills in its settings through Copy
            // afterwards.
            return CreateInstance<YearReportBuildingsPart>();
        }

        /// <summary>
        /// Removes all listeners required for this part
        /// </summary>
        public override void RemoveListeners()
        {
            Kingdom.Run.Building.Building.OnBuildingBuilt -= AddBuildingBuilt;
        }

        /// <summary>
        /// Resets infos that should not be Reset anymore (not reachable anymore on later years)
        /// </summary>
        public override void ResetAllYearsData()
        {
            BuildingData.ResetAllYearsData();
        }
        /// <summary>
        /// Resets infos that should be because of a new year.
        /// </summary>
        public override void ResetCurrentYearData()
        {
            ResetReportLines();
            csvData.Reset();
        }

        public override void UpdateCurrentData()
        {

        }
        #endregion

        #region Protected methods
        protected void AddBuildingBuilt(Kingdom.Run.Building.Building building)
        {
            // Nothing is deduplicated, so an id that is reported twice appears twice in the list
            // and in the count.
            BuildingData.BuildingsBuilt.Add(building.Id);
        }

        /// <summary>
        /// Adds the report lines from the data to the list
        /// </summary>
        protected void FillReportLinesFromData(YearReportBuildingsPartData data)
        {
            // The helper is reset before Init so its output reflects only this data and nothing
            // from an earlier compilation.
            csvData.Reset();
            csvData.Init(data.BuildingsBuilt);

            // Header
            AddReportLine(TextsOwner.GetText(HeaderTextId));

            AddReportLine(csvData.ToJsonFormat());

            AddReportLine(string.Empty);

            // New buildings
            AddReportLine(TextsOwner.Format(totalBuildingsTextId, data.BuildingsBuilt.Count));
            // For example, ids "a" and "b" give a total line formatted with 2, followed by one
            // line for "a" and one for "b".
            for (int i = 0; i < data.BuildingsBuilt.Count; i++)
            {
                AddReportLine(TextsOwner.Format(buildingBuiltTextId, data.BuildingsBuilt[i]));
            }

            AddReportLine(string.Empty);
        }

        protected override void InitData()
        {
            // Data loaded earlier is kept. The part's Id is copied so saved data can later be
            // matched back to this part.
            if(Data == null)
            {
                Data = new YearReportBuildingsPartData()
                {
                    Id = this.Id,
                };
            }
        }
        #endregion
    }
}
