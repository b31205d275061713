/*
 * Stores the resource snapshot of one report as a list of Id and amount pairs. Init and Serialize
 * keep the given list object itself, DeepCopy builds new entries, and Deserialize takes the list
 * from the save object.
 */
using System.Collections.Generic;
using Framework.Save;
using Kingdom.Run.Town.YearReport.Part.CsvData;
using UnityEngine;

namespace Kingdom.Run.Town.YearReport.Part
{
    public class YearReportResourcesPartData : YearReportPartData
    {
        public List<CsvDataTextAndAmount> ResourcesAmounts { get; set; } = new List<CsvDataTextAndAmount>();

        /// <summary>
        /// Copies each entry through its own DeepCopy; a null or empty list yields a new empty
        /// list, never null.
        /// </summary>
        public override YearReportPartData DeepCopy()
        {
            List<CsvDataTextAndAmount> newList = new List<CsvDataTextAndAmount>();
            if (this.ResourcesAmounts != null && this.ResourcesAmounts.Count > 0)
            {
                for (int i = 0; i < this.ResourcesAmounts.Count; ++i)
                {
                    newList.Add(this.ResourcesAmounts[i].DeepCopy());
                }
            }

            return new YearReportResourcesPartData() { Id = Id, ResourcesAmounts = newList };
        }

        /// <summary>
        /// Keeps the caller's list as is, without copying; the resources part passes a list built
        /// for this call.
        /// </summary>
        public void Init(string id, List<CsvDataTextAndAmount> resourcesAndAmounts)
        {
            this.Id = id;            
            this.ResourcesAmounts = resourcesAndAmounts;
        }

        public override YearReportPartData NewInstance()
        {
            return new YearReportResourcesPartData();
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
            if (ResourcesAmounts == null)
            {
                ResourcesAmounts = new List<CsvDataTextAndAmount>();
                return;
            }

            ResourcesAmounts.Clear();
        }

        /// <summary>
        /// Produces the Id line followed by one line per resource; it reads the list directly, so
        /// the list must not be null.
        /// </summary>
        public override string DebugInfo()
        {
            string info = string.Empty;
            info = $"id: {Id}, resources";

            for (int i = 0; i < ResourcesAmounts.Count; ++i)
            {
                info += $"\n id: {ResourcesAmounts[i].Text}, amount: {ResourcesAmounts[i].Amount}";
            }

            return info;
        }

        /// <summary>
        /// The save object shares this list rather than a copy, so later changes to the list also
        /// show in the save object.
        /// </summary>
        public override ISerializedData Serialize()
        {
            YearReportResourcesPartDataSerialized data = new YearReportResourcesPartDataSerialized()
            {
                Id = this.Id,
                ResourcesAmounts = this.ResourcesAmounts
            };

            return data;
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            YearReportResourcesPartDataSerialized data = serializedData as YearReportResourcesPartDataSerialized;

            if (data != null)
            {
                this.Id = data.Id;
                // A save without the list gets an empty one, since the fill and DebugInfo
                // read it.
                this.ResourcesAmounts = data.ResourcesAmounts ?? new List<CsvDataTextAndAmount>();
            }
        }


        public class YearReportResourcesPartDataSerialized : YearReportPartData.YearReportPartDataSerialized
        {
            public List<CsvDataTextAndAmount> ResourcesAmounts { get; set; }

            public override YearReportPartData CreateInstance()
            {
                return new YearReportResourcesPartData();
            }
        }
    }
}
