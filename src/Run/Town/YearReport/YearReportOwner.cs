/*
 * Drives the yearly report: it makes working copies of the configured parts, compiles their lines
 * at each year change, writes them out through the file writer, and keeps per-year data snapshots
 * for saving. Init clones the parts, resets the counters and the line buffer, initializes the
 * parts and the writer, and subscribes OnYearEnded to the time manager's year change. Each year
 * end compiles a header plus the part lines, stores a copy of every part's data as a completed
 * year, writes the lines, counts the year, and resets the parts. Serialize adds an incomplete
 * snapshot of the running year; Deserialize rewrites the completed years and loads the incomplete
 * one back into the parts.
 */
using Framework;
using System.Collections.Generic;
using Kingdom.Run.Town.YearReport.Part;
using Framework.Save;
using TPLib.Log;
using TPLib;
using UnityEngine;
using Kingdom.Run.Timing;

namespace Kingdom.Run.Town.YearReport
{
    [CreateAssetMenu(fileName = "Year Report Owner", menuName = "Kingdom/Year Report/New YearReportOwner", order = 2)]
    public class YearReportOwner : Owner, ISerializable
    {
        #region Nested types

        public class YearReportOwnerSerialized : ISerializedData
        {
            /// <summary>
            /// One entry per year, in order; the last entry may be the incomplete running year.
            /// </summary>
            public YearReportAllPartsData.YearReportAllPartsDataSerialized[] AllYearsData { get; set; }
        }
        #endregion

        #region Members

        [SerializeField]
        private string newGameTextId = null;
        [SerializeField]
        private string newYearTextId = null;
        [SerializeField]
        private YearReportPart[] partsReferences = null;

        [SerializeField]
        private YearReportTextsOwner textsOwner = null;
        [SerializeField]
        private YearReportFileWriter fileWriter = null;

        /// <summary>
        /// Number of years written since Init, a new game or a load. It sets the header's year
        /// number, triggers file rotation at 0, and is compared with AllYearsData.Count when
        /// storing snapshots.
        /// </summary>
        private int yearsLoggedNb = 0;
        /// <summary>
        /// Stays null until ClearCurrentReport first runs in Init.
        /// </summary>
        private List<string> currentReport = null;
        #endregion

        #region Properties

        //--FOR TESTS
        public string NewYearTextId
        {
            get { return newYearTextId; }
        }
        public YearReportTextsOwner TextsOwner
        {
            get { return textsOwner; }
        }

        public YearReportPart[] Parts { get; private set; }
        
        public int CurrentYearNb
        {
            // Years elapsed since the starting year; for example, starting year 1200 and a current
            // year of 1203 give 3.
            get { return (TimeManager.Instance.CurrentDate.Year - TimeManager.Instance.StartingYear);}
        }

        public List<YearReportAllPartsData> AllYearsData { get; protected set; } = new List<YearReportAllPartsData>();
        public YearReportAllPartsData CurrentYearData { get; set; } = new YearReportAllPartsData();
        #endregion

        #region Public methods
        public override void Copy(Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);

            YearReportOwner origin = ownerToCopy as YearReportOwner;
            // The instance id is appended so each copy gets a distinct name.
            name = origin.name + this.GetInstanceID();

            newGameTextId = origin.newGameTextId;
            newYearTextId = origin.newYearTextId;
            // The references are shared with the origin; Init builds this owner's own part
            // instances from them.
            partsReferences = origin.partsReferences;
            textsOwner = origin.textsOwner;
            fileWriter = origin.fileWriter;
        }
        
        public void Init()
        {
            // Part instances are created only on the first Init, and later calls reuse them.
            if(Parts == null)
            {
                Parts = new YearReportPart[partsReferences.Length];
                for (int i = 0; i < partsReferences.Length; i++)
                {
                    if(partsReferences[i] == null)
                    {
                        LogError(string.Format("{0} report part ({1}) is null.", this.name, partsReferences[i]));
                    }
                    // Each working part is a new instance that receives the reference part's
                    // settings through Copy.
                    Parts[i] = partsReferences[i].CreateInstance();
                    Parts[i].Copy(partsReferences[i]);
                }
            }

            //Yearly part init
            yearsLoggedNb = 0;
            ClearCurrentReport();
            for (int i = 0; i < Parts.Length; i++)
            {
                Parts[i].Init();
            }
            fileWriter.Init();

            // OnDestroy removes this handler when a time manager still exists.
            TimeManager.Instance.OnYearChanged += OnYearEnded;
        }

        public void OnYearEnded()
        {
            PushReport();
        }

        #region Parts
        public void RemoveAllPartsListeners()
        {
            if(Parts == null || Parts.Length == 0)
            {
                return;
            }

            for(int i = 0; i < Parts.Length; i++)
            {
                Parts[i].RemoveListeners();
            }
        }
        #endregion

        #region New Game
        /// <summary>
        /// Clears the stored years and the buffer and reinitializes the parts. Because
        /// yearsLoggedNb returns to 0, the next report rotates the file and starts with the new
        /// game header.
        /// </summary>
        public void ResetForNewGame()
        {
            yearsLoggedNb = 0;
            AllYearsData.Clear();
            ClearCurrentReport();
            for (int i = 0; i < Parts.Length; i++)
            {
                Parts[i].Init();
            }
        }
        #endregion

        #endregion

        #region Private and protected methods

        #region Report compilation
        protected void AddLineToReport(string newLine)
        {
            // Null lines are dropped, while empty strings are kept as blank lines.
            if (newLine != null)
            {
                currentReport.Add(newLine);
            }
        }

        protected void AddMultipleLinesToReport(List<string> newLines)
        {
            if (newLines != null && newLines.Count > 0)
            {
                for (int i = 0; i < newLines.Count; i++)
                {
                    AddLineToReport(newLines[i]);
                }
            }
        }

        /// <summary>
        /// Clears the report from any lines
        /// </summary>
        protected void ClearCurrentReport()
        {
            if(currentReport != null)
            {
                currentReport.Clear();
            }
            else
            {
                currentReport = new List<string>();
            }
        }

        /// <summary>
        /// Adds to the current report lines the NewGame or NewYear header
        /// </summary>
        protected void CompileReportHeader()
        {
            // At 0, this is the first report since Init, a new game or a load, so the file is
            // rotated and the new game header is written before the year header.
            if (yearsLoggedNb == 0)
            {
                if (yearsLoggedNb == 0)
                {
                    fileWriter.RotateCurrentFileAndOpenNewOne();
                }

                // New game report
                AddLineToReport(textsOwner.GetText(newGameTextId));
                AddLineToReport(string.Empty);
            }

            // New year
            AddLineToReport(textsOwner.Format(newYearTextId, yearsLoggedNb + 1));
            AddLineToReport(string.Empty);
        }

        protected void CompileCurrentReport()
        {
            ClearCurrentReport();
            Log(string.Format("CompileCurrentReport, this.yearsLoggedNb: {0}", yearsLoggedNb));

            CompileReportHeader();

            for (int i = 0; i < Parts.Length; i++)
            {
                // GetContent is read after CompileReportPart has filled the part's lines.
                Parts[i].CompileReportPart();
                AddMultipleLinesToReport(Parts[i].GetContent());
            }
        }

        /// <summary>
        /// Compiles the given saved report
        /// </summary>
        protected void CompileSavedReport(YearReportAllPartsData yearReportData)
        {
            ClearCurrentReport();
            CompileReportHeader();
            int reportPartIndex = 0;

            // Saved parts with no matching live part are skipped, and the lines follow the saved
            // data's order rather than the order of Parts.
            for (int i = 0; i < yearReportData.PartsData.Count; i++)
            {
                reportPartIndex = 0;
                for (; reportPartIndex < Parts.Length; reportPartIndex++)
                {
                    if (yearReportData.PartsData[i].Id == Parts[reportPartIndex].Id)
                    {
                        Parts[reportPartIndex].CompileReportPartFromData(yearReportData.PartsData[i]);
                        AddMultipleLinesToReport(Parts[reportPartIndex].GetContent());
                    }
                }
            }
        }

        /// <summary>
        /// Ends the current report by writing it in the file.
        /// </summary>
        protected void PushReport(bool isCurrentReport = true)
        {
            if(isCurrentReport)
            {
                CompileCurrentReport();
                // Passing true skips UpdateCurrentData, since CompileReportPart has just refreshed
                // each part.
                AddCurrentDataToAllYearsData(true);

                // --FOR TESTS
                DebugDisplayReport();

                fileWriter.Write(currentReport);

                // The count must rise only after the snapshot, because
                // AddCurrentDataToAllYearsData compares it with AllYearsData.Count to decide
                // between adding and replacing.
                yearsLoggedNb++;
                ClearCurrentReport();
                // /FOR TESTS

                ResetParts();
            }
            else
            {
                // This is the replay path: CompileSavedReport has already filled the lines, and
                // the caller advances the year count, so only writing and clearing happen here.
                DebugDisplayReport();

                fileWriter.Write(currentReport);
                ClearCurrentReport();

                // FOR TESTS
                for (int i = 0; i < Parts.Length; i++)
                {
                    Parts[i].ResetReportLines();
                }
            }

            // --FOR TESTS
            Log(string.Format("PushReport, AllYearsData nb: {0}, yearsLoggedNb: {1}", AllYearsData.Count, yearsLoggedNb));
            // /FOR TESTS
        }

        #region Save
        protected void AddCurrentDataToAllYearsData(bool isReportComplete)
        {
            // Actualize parts save

            CurrentYearData.Reset();

            for (int i = 0; i < Parts.Length; i++)
            {
                if(!isReportComplete)
                {
                    Parts[i].UpdateCurrentData();
                }
                // Each part's data is copied so that later changes to the live part do not alter
                // the stored year.
                CurrentYearData.AddData(Parts[i].Data.DeepCopy());
            }

            CurrentYearData.ReportComplete = isReportComplete;


            // For example, with 2 years logged and 2 stored, a save adds a third, incomplete
            // entry. At year end the counts are 2 and 3, so that last entry is replaced by the
            // completed year.
            if(yearsLoggedNb == AllYearsData.Count)
            {
                AllYearsData.Add(CurrentYearData);
            }
            else
            {
                AllYearsData[AllYearsData.Count - 1] = CurrentYearData;
            }
            // A fresh container is used so the instance just stored is not modified by later
            // calls.
            CurrentYearData = new YearReportAllPartsData();
        }
        #endregion

        protected YearReportPart GetReportPartFromId(string partId)
        {
            for (int i = 0; i < Parts.Length; i++)
            {
                if(Parts[i].Id == partId)
                {
                    return Parts[i];
                }
            }

            return null;
        }

        protected void ResetParts()
        {
            for (int i = 0; i < Parts.Length; i++)
            {
                // Only the per-year data is reset; data kept across all years stays in place.
                Parts[i].ResetCurrentYearData();
            }
        }

        #endregion

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The handler is removed only when a time manager still exists.
            if (TimeManager.Exist())
            {
                TimeManager.Instance.OnYearChanged -= OnYearEnded;
            }
        }
        #endregion

        #region FOR TESTS
        protected void DebugDisplayReport()
        {
            string text = string.Empty;

            if(currentReport.Count > 0)
            {
                for(int i = 0; i < currentReport.Count; i++)
                {
                    text += currentReport[i] + "\n";
                }
            }

            Log(text, CLogLevel.Info);
        }
        #endregion

        #region ISerializable
        public void Deserialize(ISerializedData serializedData)
        {
            YearReportOwnerSerialized data = serializedData as YearReportOwnerSerialized;

            // Any history already held is discarded before the saved years are loaded.
            AllYearsData.Clear();
            YearReportAllPartsData savedYearReportData = null;
            if (data != null && data.AllYearsData != null && data.AllYearsData.Length > 0)
            {
                for(int i = 0; i < data.AllYearsData.Length; i++)
                {
                    savedYearReportData = data.AllYearsData[i].CreateInstance() as YearReportAllPartsData;
                    savedYearReportData.Deserialize(data.AllYearsData[i]);
                    AllYearsData.Add(savedYearReportData);
                }
            }

            Log(string.Format("Year report owner deserialized, years saved nb: {0}", AllYearsData.Count));

            // Display the log for each parts
            yearsLoggedNb = 0; // Just to display correctly in the logs
            int index = 0;
            YearReportPart part = null;
            for (int i = 0; i < AllYearsData.Count; i++)
            {
                Log(string.Format("Report year nb: {0}", i+1));
                savedYearReportData = AllYearsData[i];
                savedYearReportData.DebugInfo();
                // A completed year is recompiled from its saved data and written to the file
                // again.
                if (savedYearReportData.ReportComplete)
                {
                    CompileSavedReport(savedYearReportData);
                    PushReport(false);
                    yearsLoggedNb++;
                }
                else
                {
                    // Load a part of the current year
                    index = 0;
                    // The incomplete year is loaded back into the matching live parts, so the
                    // running year continues from the saved state.
                    for (; index < savedYearReportData.PartsData.Count; index++)
                    {
                        part = GetReportPartFromId(savedYearReportData.PartsData[index].Id);
                        if (part != null)
                        {
                            part.LoadData(savedYearReportData.PartsData[index]);
                        }
                    }
                }
            }
        }

        public ISerializedData Serialize()
        {
            // Saving has a side effect: each part is refreshed, and the running year is stored or
            // replaced as an incomplete entry in AllYearsData.
            AddCurrentDataToAllYearsData(false);

            YearReportOwnerSerialized data = new YearReportOwnerSerialized()
            {
                AllYearsData = new YearReportAllPartsData.YearReportAllPartsDataSerialized[AllYearsData.Count]
            };

            for(int i = 0; i < AllYearsData.Count; i ++)
            {
                data.AllYearsData[i] = AllYearsData[i].Serialize() as YearReportAllPartsData.YearReportAllPartsDataSerialized;
            }

            return data;
        }
        #endregion
    }
}
