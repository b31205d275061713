/*
 * Holds one counter as two values: the count for the current year and the running total over all
 * years.
 */
using System;
using UnityEngine;

namespace Kingdom.Run.Town.YearReport.Part
{
    [Serializable]
    public class YearReportPartIntData
    {
        [SerializeField]
        private int currentYearData;

        [SerializeField]
        private int allYearsData;

        public int CurrentYearData { 
            get
            {
                return currentYearData;
            }
            set
            {
                this.currentYearData = value;
            }
        }
        public int AllYearsData { 
            get
            {
                return allYearsData;
            }
            set
            {
                this.allYearsData = value;
            }
        }

        /// <summary>
        /// Sets both values at once; the villagers part passes the living count and the full
        /// history count here.
        /// </summary>
        public void ChangeData(int newCurrentYearData, int newAllYearData)
        {
            this.CurrentYearData = newCurrentYearData;
            this.AllYearsData = newAllYearData;
        }

        /// <summary>
        /// Returns a separate object, so later changes to either one leave the other alone.
        /// </summary>
        public YearReportPartIntData DeepCopy()
        {
            return new YearReportPartIntData()
            {
                CurrentYearData = this.CurrentYearData,
                AllYearsData = this.AllYearsData
            };
        }

        /// <summary>
        /// Example: with 3 this year and 10 overall, ResetCurrentYear gives 0 and 10, while Reset
        /// gives 0 and 0.
        /// </summary>
        public void Reset()
        {
            ResetCurrentYear();
            ResetAllYears();
        }

        public void ResetAllYears()
        {
            this.AllYearsData = 0;
        }

        public void ResetCurrentYear()
        {
            this.CurrentYearData = 0;
        }
    }
}
