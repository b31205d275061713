/*
 * Stores the service snapshot of one report as a list of Id and amount pairs. Init and Serialize
 * keep the given list object itself, DeepCopy builds new entries, and Deserialize takes the list
 * from the save object.
 */
using System.Collections.Generic;
using Framework.Save;
using Kingdom.Run.Town.YearReport.Part.CsvData;
using UnityEngine;

namespace Kingdom.Run.Town.YearReport.Part
{
    public class YearReportServicesPartData : YearReportPartData
    {
        public List<CsvDataTextAndAmount> ServicesAmounts { get; set; } = new List<CsvDataTextAndAmount>();

        /// <summary>
        /// Copies each entry through its own DeepCopy; a null or empty list yields a new empty
        /// list, never null.
        /// </summary>
        public override YearReportPartData DeepCopy()
        {
            List<CsvDataTextAndAmount> newList = new List<CsvDataTextAndAmount>();
            if (this.ServicesAmounts != null && this.ServicesAmounts.Count > 0)
            {
                for (int i = 0; i < this.ServicesAmounts.Count; ++i)
                {
                    newList.Add(this.ServicesAmounts[i].DeepCopy());
                }
            }

            return new YearReportServicesPartData() { Id = Id, ServicesAmounts = newList };
        }

        /// <summary>
        /// Keeps the caller's list as is, without copying; the services part passes a list built
        /// for this call.
        /// </summary>
        public void Init(string id, List<CsvDataTextAndAmount> serviceAndAmounts)
        {
            Id = id;
            ServicesAmounts = serviceAndAmounts;
        }

        public override YearReportPartData NewInstance()
        {
            return new YearReportServicesPartData();
        }

        /// <summary>
        /// Leaves the list as it is; ResetCurrentYearData is what empties it.
        /// </summary>
        public override void Reset()
        {
        }

        /// <summary>
        /// Recreates the list when it is null, so later loops over it never meet null, and
        /// otherwise clears it in place.
        /// </summary>
        public override void ResetCurrentYearData()
        {
            if (ServicesAmounts == null)
            {
                ServicesAmounts = new List<CsvDataTextAndAmount>();
                return;
            }

            ServicesAmounts.Clear();
        }

        /// <summary>
        /// Produces the Id line followed by one line per service; it reads the list directly, so
        /// the list must not be null.
        /// </summary>
        public override string DebugInfo()
        {
            string info = string.Empty;
            info = $"id: {Id}, services";

            for (int i = 0; i < ServicesAmounts.Count; ++i)
            {
                info += $"\n id: {ServicesAmounts[i].Text}, amount: {ServicesAmounts[i].Amount}";
            }

            return info;
        }

        /// <summary>
        /// The save object shares this list rather than a copy, so later changes to the list also
        /// show in the save object.
        /// </summary>
        public override ISerializedData Serialize()
        {
            YearReportServicesPartDataSerialized data = new YearReportServicesPartDataSerialized()
            {
                Id = this.Id,
                ServicesAmounts = this.ServicesAmounts
            };

            return data;
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            YearReportServicesPartDataSerialized data = serializedData as YearReportServicesPartDataSerialized;

            if (data != null)
            {
                this.Id = data.Id;
                // A save without the list gets an empty one, since later loops read it.
                this.ServicesAmounts = data.ServicesAmounts ?? new List<CsvDataTextAndAmount>();
            }
        }


        public class YearReportServicesPartDataSerialized : YearReportPartData.YearReportPartDataSerialized
        {
            public List<CsvDataTextAndAmount> ServicesAmounts { get; set; }

            public override YearReportPartData CreateInstance()
            {
                return new YearReportServicesPartData();
            }
        }
    }
}
