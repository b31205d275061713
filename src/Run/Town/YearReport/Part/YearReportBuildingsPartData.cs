using System.Collections.Generic;
using Framework.Save;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Town.YearReport.Part
{
    public class YearReportBuildingsPartData : YearReportPartData
    {
        #region Nested types

        public class YearReportBuildingsPartDataSerialized : YearReportPartDataSerialized
        {
            public List<string> BuildingsBuilt { get; set; }

            public override YearReportPartData CreateInstance()
            {
                return new YearReportBuildingsPartData();
            }
        }

        #endregion

        /// <summary>
        /// Building ids in the order their built events arrived; a building can appear more than
        /// once.
        /// </summary>
        public List<string> BuildingsBuilt { get; set; } = new List<string>();

        /// <summary>
        /// Copies the list so the stored year does not share it with the live part.
        /// </summary>
        public override YearReportPartData DeepCopy()
        {
            List<string> luretesReached = new List<string>();
            if (BuildingsBuilt != null && BuildingsBuilt.Count > 0 )
            {
                for(int i = 0; i < BuildingsBuilt.Count; i ++)
                {
                    luretesReached.Add(BuildingsBuilt[i]);
                }
            }

            return new YearReportBuildingsPartData()
            {
                Id = this.Id,
                BuildingsBuilt = luretesReached,
            };
        }

        /// <summary>
        /// Stores the given list itself, not a copy, so later changes by the caller show up here.
        /// </summary>
        public void Init(string id, List<string> buildings)
        {
            Id = id;
            BuildingsBuilt = buildings;
        }

        public override YearReportPartData NewInstance()
        {
            return new YearReportBuildingsPartData();
        }
        /// <summary>
        /// Empty on purpose here: this part's data is cleared only through ResetAllYearsData.
        /// </summary>
        public override void Reset()
        {
        }

        /// <summary>
        /// Only resets the End of Year data members. The CurrentYear ones can only be resets once the data is settled.
        /// For example, we do not want to reset a LifetimePopulation End of Year data if we do not have its CurrentYear data.
        /// </summary>
        public override void ResetAllYearsData()
        {
            if (BuildingsBuilt == null)
            {
                BuildingsBuilt = new List<string>();
            }
            else
            {
                BuildingsBuilt.Clear();
            }
        }

        public override string DebugInfo()
        {
            string info = string.Empty;

            info = "id: " + Id + ", buildings";
            for (int i = 0; i < BuildingsBuilt.Count; i++)
            {
                info += ", " + BuildingsBuilt[i];
            }

            return info;
        }

        #region ISerializable
        /// <summary>
        /// The serialized object shares the same list, not a copy.
        /// </summary>
        public override ISerializedData Serialize()
        {
            return new YearReportBuildingsPartDataSerialized()
            {
                Id = Id,
                BuildingsBuilt = BuildingsBuilt,
            };
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            YearReportBuildingsPartDataSerialized data = serializedData as YearReportBuildingsPartDataSerialized;

            if(data != null)
            {
                Id = data.Id;
                // A save without the list gets an empty one, since DebugInfo and the
                // report code read it.
                BuildingsBuilt = data.BuildingsBuilt ?? new List<string>();
            }
        }
        #endregion
    }
}
