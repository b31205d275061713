/*
 * Base for one section of the yearly report, held as a ScriptableObject asset that owns a data
 * object, a list of text lines and optional event listeners. Init rebuilds this state in a fixed
 * order. Subclasses compile data into lines through AddReportLine, and GetContent hands the lines
 * out.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Town.YearReport.Part
{
    public abstract class YearReportPart : SerializedScriptableObject
    {
        public YearReportPartData Data { get; protected set; }

        public bool HasBeenInitialized { get; protected set; }

        public string HeaderTextId => headerTextId;

        public string Id => id;

        /// <summary>
        /// Looked up on the TownManager singleton at each access, so one must exist whenever text
        /// is read or formatted.
        /// </summary>
        public YearReportTextsOwner TextsOwner => TPSingleton<TownManager>.Instance.YearReportOwner.TextsOwner;

        /// <summary>
        /// Null until ResetReportLines runs, which the subclasses here call from
        /// ResetCurrentYearData during Init.
        /// </summary>
        protected List<string> ReportLines { get; private set; }

        [SerializeField]
        private string id;

        [Space(10), SerializeField]
        private string headerTextId;

        public virtual void AddListeners()
        {
        }

        public virtual void AddReportLine(string newLine)
        {
            ReportLines.Add(newLine);
        }

        public virtual void Copy(YearReportPart part)
        {
            this.HasBeenInitialized = part.HasBeenInitialized;
            // Takes the very same list object as the source part, so both parts then add to and
            // clear one list.
            this.ReportLines = part.ReportLines;

            this.headerTextId = part.headerTextId;
            this.id = part.id;
            this.name = part.name;
        }

        public virtual List<string> GetContent()
        {
            return ReportLines;
        }

        /// <summary>
        /// When already initialized, listeners are removed first, so a repeated Init never
        /// subscribes twice. InitData keeps any Data set by LoadData, and both resets run before
        /// the listeners are added again.
        /// </summary>
        public virtual void Init()
        {
            if (HasBeenInitialized)
            {
                RemoveListeners();

                SetHasBeenInitialized(false);
            }

            InitData();

            ResetAllYearsData();
            ResetCurrentYearData();

            if (!HasBeenInitialized)
            {
                AddListeners();

                SetHasBeenInitialized(true);
            }
        }

        public virtual void LoadData(YearReportPartData newData)
        {
            this.Data = newData;
        }

        public virtual void RemoveListeners()
        {
        }

        public virtual void ResetAllYearsData()
        {
        }

        /// <summary>
        /// Clears the existing list in place, so a caller holding it from GetContent sees the
        /// change; the list is created only the first time.
        /// </summary>
        public virtual void ResetReportLines()
        {
            if (ReportLines != null)
            {
                ReportLines.Clear();
                return;
            }

            ReportLines = new List<string>();
        }

        public virtual void OnDestroy()
        {
            RemoveListeners();
        }

        public void SetHasBeenInitialized(bool newValue)
        {
            this.HasBeenInitialized = newValue;
        }

        public abstract void CompileReportPart();

        public abstract void CompileReportPartFromData(YearReportPartData data);

        public abstract YearReportPart CreateInstance();

        public abstract void ResetCurrentYearData();

        public abstract void UpdateCurrentData();

        protected abstract void InitData();
    }
}
