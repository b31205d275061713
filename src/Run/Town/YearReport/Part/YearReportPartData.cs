/*
 * Base for the stored numbers of one report section, keyed by Id, with copy, reset and save hooks
 * that each section type fills in.
 */
using Framework.Save;
using UnityEngine;

namespace Kingdom.Run.Town.YearReport.Part
{
    public abstract class YearReportPartData : ISerializable
    {
        public string Id { get { return id; } set { this.id = value; } }

        [SerializeField]
        private string id;

        public abstract YearReportPartData DeepCopy();

        public abstract YearReportPartData NewInstance();

        public abstract void Reset();

        public virtual void ResetAllYearsData()
        {
        }

        public virtual void ResetCurrentYearData()
        {
        }

        public virtual string DebugInfo()
        {
            return $"part data, id: {Id}";
        }


        /// <summary>
        /// CreateInstance returns an empty data object of the matching type, which Deserialize can
        /// then fill from this object.
        /// </summary>
        public abstract class YearReportPartDataSerialized : ISerializedData
        {
            public string Id { get; set; }
            
            public abstract YearReportPartData CreateInstance();
        }


        public abstract ISerializedData Serialize();

        public abstract void Deserialize(ISerializedData serializedData);
    }
}
