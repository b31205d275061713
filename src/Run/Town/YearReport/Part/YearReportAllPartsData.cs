/*
 * Groups one year's report part data into a single container that the year report code snapshots,
 * saves and restores. Parts are kept in a list with unique ids: AddData drops nulls and any part
 * whose id is already present, and GetPartDataFromId finds a part by a linear search. The reset
 * and debug methods pass each call on to every contained part. Serialize converts each part to its
 * serialized form and pairs that array with the ReportComplete flag. Deserialize rebuilds each
 * part through the serialized object's CreateInstance factory and adds it through AddData, so when
 * a save repeats an id only the first part is kept.
 */
namespace Kingdom.Run.Town.YearReport.Part
{
    using System.Collections.Generic;
    using TPLib;
    using TPLib.Log;
    using Framework;
    using Framework.Save;

    [System.Serializable]
    public class YearReportAllPartsData : YearReportPartData
    {
        #region Properties

        /// <summary>
        /// The owner sets this to true for a year whose report was compiled and written. It sets it
        /// to false for the mid-year snapshot taken on save, which it reloads into the live parts
        /// instead of printing.
        /// </summary>
        public bool ReportComplete { get; set; }
        /// <summary>
        /// Parts keep the order in which they were added, and ids are unique within the list.
        /// </summary>
        public List<YearReportPartData> PartsData { get; protected set; } = new List<YearReportPartData>();
        #endregion

        #region Public methods

        public void AddData(YearReportPartData newData)
        {
            // When an id is already present, the existing part is kept and the new one is silently
            // ignored.
            if (newData != null && GetPartDataFromId(newData.Id) == null)
            {
                PartsData.Add(newData);
            }
        }

        public override YearReportPartData DeepCopy()
        {
            return null;
        }

        /// <summary>
        /// Ids are kept unique by AddData, so at most one part matches. String ids compare by
        /// value, and a null result means the id is not present.
        /// </summary>
        public YearReportPartData GetPartDataFromId(string partId)
        {
            for (int i = 0; i < PartsData.Count; i++)
            {
                if (PartsData[i].Id == partId)
                {
                    return PartsData[i];
                }
            }

            return null;
        }

        public override YearReportPartData NewInstance()
        {
            return new YearReportAllPartsData();
        }

        /// <summary>
        /// Only forwards Reset to each part; the list itself and ReportComplete are left unchanged.
        /// </summary>
        public override void Reset()
        {
            for (int i = 0; i < PartsData.Count; i++)
            {
                PartsData[i].Reset();
            }
        }/// <summary>
         /// Only resets the EverySavedYear data members. The CurrentYear ones can only be resets once the data is settled.
         /// For example, we do not want to reset a LifetimePopulation EverySavedYear data if we do not have its CurrentYear data.
         /// </summary>
        public override void ResetAllYearsData()
        {
            for(int i = 0; i < PartsData.Count; i++)
            {
                PartsData[i].ResetAllYearsData();
            }
        }

        /// <summary>
        /// Only resets the CurrentYear data members.
        /// </summary>
        public override void ResetCurrentYearData()
        {
            for (int i = 0; i < PartsData.Count; i++)
            {
                PartsData[i].ResetCurrentYearData();
            }
        }

        /// <summary>
        /// Output goes to the town's year report owner log rather than to the return value, so this
        /// needs TownManager.Instance to exist. The empty return is there only to satisfy the
        /// override.
        /// </summary>
        public override string DebugInfo()
        {
            TownManager.Instance.YearReportOwner.Log(string.Format("Report parts nb: {0}", PartsData.Count));
            for (int i = 0; i < PartsData.Count; i++)
            {
                TownManager.Instance.YearReportOwner.Log(PartsData[i].DebugInfo());
            }

            return string.Empty;
        }
        #endregion

        #region ISerializable
        public override ISerializedData Serialize()
        {
            // The array has one slot per part. A part whose Serialize returns a different type
            // leaves null in its slot.
            YearReportPartDataSerialized[] serializedData = new YearReportPartDataSerialized[PartsData.Count];

            for(int i = 0; i < PartsData.Count; i++)
            {
                serializedData[i] = PartsData[i].Serialize() as YearReportPartDataSerialized;
            }

            return new YearReportAllPartsDataSerialized()
            {
                PartsData = serializedData,
                ReportComplete = ReportComplete,
            };
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            YearReportAllPartsDataSerialized data = serializedData as YearReportAllPartsDataSerialized;
            YearReportPartData partData = null;
            // If the data is null or has no parts, nothing changes, and ReportComplete also keeps
            // its current value. Parts are appended to any already held, and repeated ids are
            // skipped.
            if (data != null && data.PartsData != null && data.PartsData.Length > 0)
            {
                for (int i = 0; i < data.PartsData.Length; i++)
                {
                    partData = data.PartsData[i].CreateInstance();
                    partData.Deserialize(data.PartsData[i]);
                    AddData(partData);
                }

                ReportComplete = data.ReportComplete;
            }
        }

        /// <summary>
        /// Save form of the container; CreateInstance returns an empty container that Deserialize
        /// then fills.
        /// </summary>
        public class YearReportAllPartsDataSerialized : YearReportPartDataSerialized
        {
            public YearReportPartDataSerialized[] PartsData { get; set; }
            public bool ReportComplete { get; set; }

            public override YearReportPartData CreateInstance()
            {
                return new YearReportAllPartsData();
            }
        }
        #endregion
    }
}
