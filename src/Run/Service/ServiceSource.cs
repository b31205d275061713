/*
 * Groups the contributions one named source makes to a service, split into sub-sources that each
 * hold an amount. AddAmount merges into the sub-source with the same id or appends a new one.
 * GetAmount sums the sub-sources rounded to one decimal, and GetDescription turns that sum into a
 * signed percentage label. Init also derives a sort order from the id, and loading rebuilds the
 * list through Init followed by each sub-source's own Deserialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Save;
using Newtonsoft.Json;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.Serialization;
using Object = System.Object;

namespace Kingdom.Run.Service
{
    [Serializable]
    public class ServiceSource : ISerializable
    {
        #region Fields

        /// <summary>
        /// FormerlySerializedAs keeps assets saved under the field name sourceId loading into
        /// mainId.
        /// </summary>
        [FormerlySerializedAs("sourceId")] [SerializeField]
        private string mainId = string.Empty;

        [SerializeField] private List<ServiceSubSource> subSources;
        /// <summary>
        /// Not serialized; only Init sets it, and Deserialize also goes through Init.
        /// </summary>
        private int order;

        #endregion

        #region Properties

        public List<ServiceSubSource> SubSources => subSources;

        #endregion

        public void Init(string sourceId)
        {
            mainId = sourceId;
            subSources = new List<ServiceSubSource>();
            Order();
        }

        public bool IsSource(string sourceId) => mainId == sourceId;

        public bool HasSubSource(string subSourceId, out ServiceSubSource subSource)
        {
            if (subSources == null)
            {
                subSource = null;
                return false;
            }

            // Takes the first sub-source with that id; AddAmount never appends a duplicate id, so
            // there is at most one.
            subSource = subSources.Find(x => x.GetSourceId() == subSourceId);

            return subSource != null;
        }

        public float GetAmount()
        {
            // -99 marks a source whose list was never created.
            if (subSources == null) return -99f;

            // Goes through decimal to round half away from zero at one decimal: 2.25 and 1.0 sum
            // to 3.25, shown as 3.3, and -0.05 becomes -0.1.
            return (float) decimal.Round(Convert.ToDecimal(subSources.Sum(x => x.GetAmount())), 1, MidpointRounding.AwayFromZero);
        }

        public string GetSource() { return mainId; }

        public int GetOrder() { return order; }

        public void AddAmount(string subSourceId, float amount)
        {
            // Repeated amounts for the same sub-source id add up. The list must already exist,
            // which Init ensures.
            if (HasSubSource(subSourceId, out ServiceSubSource subSourceToFind))
                subSourceToFind.AddAmount(amount);
            else
            {
                ServiceSubSource subSource = new ServiceSubSource();
                subSource.Init(subSourceId, amount);
                subSources.Add(subSource);
            }
        }

        public string GetDescription()
        {
            // Only a positive total gets a plus sign, so 3.3 gives "+3.3%", while zero and
            // negative totals get no added sign.
            return Localizer.Get(mainId) + " : " + (GetAmount() > 0 ? "+" : string.Empty) + GetAmount() + "%";
        }

        private void Order()
        {
            // 99 remains when no ServiceOrderEnum name occurs in the id. Enum.GetValues lists
            // members by numeric value, so the match with the lowest value wins.
            order = 99;
            foreach (ServiceOrderEnum item in Enum.GetValues(typeof(ServiceOrderEnum)))
                if (mainId.Contains(item.ToString()))
                {
                    order = (int) item;
                    return;
                }
        }

        #region Save

        public void Deserialize(ISerializedData serializedData)
        {
            if (serializedData is ServiceSourceSerialized serviceSourceSerialized)
            {
                // Init replaces the list, so loading discards any sub-sources that were already
                // present.
                Init(serviceSourceSerialized.SourceId);

                for (int i = 0; i < serviceSourceSerialized.SubSources.Count; i++)
                {
                    ServiceSubSource serviceSubSource = new ServiceSubSource();
                    serviceSubSource.Deserialize(serviceSourceSerialized.SubSources[i]);
                    subSources.Add(serviceSubSource);
                }
            }
        }

        public ISerializedData Serialize()
        {
            List<ServiceSubSource.ServiceSubSourceSerialized> serializedSubSources =
                new List<ServiceSubSource.ServiceSubSourceSerialized>();

            for (int i = 0; i < subSources.Count; i++)
                serializedSubSources.Add(subSources[i].Serialize() as ServiceSubSource.ServiceSubSourceSerialized);

            return new ServiceSourceSerialized
            {
                SourceId = GetSource(),
                SubSources = serializedSubSources,
            };
        }

        public class ServiceSourceSerialized : ISerializedData
        {
            #region Properties

            public string SourceId { get; set; }

            public List<ServiceSubSource.ServiceSubSourceSerialized> SubSources { get; set; }

            #endregion
        }

        #endregion
    }
}
