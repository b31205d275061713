/*
 * Holds the saved state of the dates report part. Five counters each keep a current-year and an
 * all-years value, alongside a married couple count sampled at compile time, town-wide totals of
 * resources produced by couples, and a per-couple list of produced resources. ResetCurrentYearData
 * clears all the yearly values, while ResetAllYearsData touches only the all-years halves of the
 * counters. DeepCopy builds a copy that shares no nested objects with the original, whereas Init,
 * Serialize and Deserialize pass references through unchanged. CoupleProducedResources merges
 * incoming resource amounts by resource id, and MarriedCoupleProducedResources ties one such set
 * to a couple id.
 */
using System.Collections.Generic;
using Framework.Save;

namespace Kingdom.Run.Town.YearReport.Part
{
    /// <summary>
    /// Dates and couple data to save
    /// </summary>
    public class YearReportDatesPartData : YearReportPartData
    {    
        /// <summary>
        /// Each counter carries CurrentYearData and AllYearsData, which the report part increments
        /// together.
        /// </summary>
        public YearReportPartIntData DatesStartedNb { get; protected set; } = new YearReportPartIntData();
        public YearReportPartIntData DatesFailedNb { get; protected set; } = new YearReportPartIntData();
        public YearReportPartIntData DatesFailedPassivelyNb { get; protected set; } = new YearReportPartIntData();

        public YearReportPartIntData CouplesSeparatedNb { get; protected set; } = new YearReportPartIntData();
        public YearReportPartIntData CouplesSeparatedNbIfLoverDead { get; protected set; } = new YearReportPartIntData();

        /// <summary>
        /// This is a snapshot written by the report part before rendering, not an accumulated
        /// count. It is zeroed by each current-year reset.
        /// </summary>
        public int MarriedCouplesNb { get; set; }
        /// <summary>
        /// Produced resources exist only for the current year. Both collections are cleared by
        /// ResetCurrentYearData and have no all-years counterpart.
        /// </summary>
        public CoupleProducedResources CouplesTotalProducedResources { get; set; } = new CoupleProducedResources();
        /// <summary>
        /// Holds one entry per couple id, created on that couple's first production.
        /// </summary>
        public List<MarriedCoupleProducedResources> CouplesResourcesProduced { get; set; } = new List<MarriedCoupleProducedResources>();

        /// <summary>
        /// Every nested object is copied before being passed to Init, and the couple list is
        /// rebuilt from per-entry copies. Later increments on this object therefore never alter the
        /// copy.
        /// </summary>
        public override YearReportPartData DeepCopy()
        {
            YearReportDatesPartData part = new YearReportDatesPartData();

            part.Init(Id, 
                DatesStartedNb.DeepCopy(), DatesFailedNb.DeepCopy(), DatesFailedPassivelyNb.DeepCopy(), 
                CouplesSeparatedNb.DeepCopy(), CouplesSeparatedNbIfLoverDead.DeepCopy(),
                MarriedCouplesNb, 
                CouplesTotalProducedResources.DeepCopy()
                );

            List<MarriedCoupleProducedResources> producedResources = new List<MarriedCoupleProducedResources>();
            if (CouplesResourcesProduced.Count > 0)
            {
                for (int i = 0; i < CouplesResourcesProduced.Count; i++)
                {
                    producedResources.Add(CouplesResourcesProduced[i].DeepCopy());
                }
            }

            part.CouplesResourcesProduced = producedResources;

            return part;
        }

        /// <summary>
        /// Assigns the given objects as they are, without copying. CouplesResourcesProduced is not
        /// set here, so it keeps whatever list the instance already holds.
        /// </summary>
        public void Init(string id,
                            YearReportPartIntData datesStarted, YearReportPartIntData datesFailed, YearReportPartIntData datesPassivelyFailed,
                            YearReportPartIntData couplesSeparated, YearReportPartIntData couplesSeparatedByDeath,
                            int marriedCouples,
                            CoupleProducedResources coupleProducedResources
                            )
        {
            Id = id;

            DatesStartedNb = datesStarted;
            DatesFailedNb = datesFailed;
            DatesFailedPassivelyNb = datesPassivelyFailed;

            CouplesSeparatedNb = couplesSeparated;
            CouplesSeparatedNbIfLoverDead = couplesSeparatedByDeath;

            MarriedCouplesNb = marriedCouples;

            CouplesTotalProducedResources = coupleProducedResources;
        }

        public override YearReportPartData NewInstance()
        {
            return new YearReportDatesPartData();
        }
               

        public override void Reset()
        {

        }

        /// <summary>
        /// Only the AllYearsData halves of the five counters are cleared. The current-year values,
        /// the married couple count and both resource collections are left untouched.
        /// </summary>
        public override void ResetAllYearsData()
        {
            DatesStartedNb.ResetAllYears();
            DatesFailedNb.ResetAllYears();
            DatesFailedPassivelyNb.ResetAllYears();
            CouplesSeparatedNb.ResetAllYears();
            CouplesSeparatedNbIfLoverDead.ResetAllYears();
        }

        /// <summary>
        /// The all-years totals survive this reset. The married count and both resource collections
        /// have no all-years form and are emptied completely.
        /// </summary>
        public override void ResetCurrentYearData()
        {
            DatesStartedNb.ResetCurrentYear();
            DatesFailedNb.ResetCurrentYear();
            DatesFailedPassivelyNb.ResetCurrentYear();
            CouplesSeparatedNb.ResetCurrentYear();
            CouplesSeparatedNbIfLoverDead.ResetCurrentYear();

            MarriedCouplesNb = 0;
            CouplesTotalProducedResources.Reset();
            CouplesResourcesProduced.Clear();
        }

        public override string DebugInfo()
        {
            string debug = string.Empty;

            // Among the counters, only dates started appears in the debug string: its current-year
            // value, followed by the all-years value in parentheses.
            debug = string.Format("id: {0}, datesStartedNb, current: {1} ({2})", Id, DatesStartedNb.CurrentYearData, DatesStartedNb.AllYearsData);            

            debug += string.Format(", marriedCouplesNb: {0}", MarriedCouplesNb);
            for (int i = 0; i < CouplesTotalProducedResources.Resources.Count; i++)
            {
                debug += string.Format(", resource: {0}, nb: {1}", CouplesTotalProducedResources.Resources[i].ResourceId, CouplesTotalProducedResources.Resources[i].Amount);
            }

            for (int i = 0; i < CouplesResourcesProduced.Count; i++)
            {
                debug += "\n couple info, " + CouplesResourcesProduced[i].DebugInfo();
            }

            return debug;
        }

        public override ISerializedData Serialize()
        {
            // The serialized object receives the same counter, resource and list references, not
            // copies. Changes made to this data before the serialized object is written out will
            // appear in it.
            return new YearReportDatesPartDataSerialized()
            {
                Id = Id,

                DatesStartedNb = DatesStartedNb,
                DatesFailedNb = DatesFailedNb,
                DatesFailedPassivelyNb = DatesFailedPassivelyNb,

                CouplesSeparatedNb = CouplesSeparatedNb,
                CouplesSeparatedNbIfLoverDead = CouplesSeparatedNbIfLoverDead,

                MarriedCouplesNb = MarriedCouplesNb,

                CouplesTotalProducedResources = CouplesTotalProducedResources,
                CouplesResourcesProduced = CouplesResourcesProduced
            };
        }       

        /// <summary>
        /// Mirrors the saved properties. CreateInstance supplies an empty data object for
        /// Deserialize to fill.
        /// </summary>
        public class YearReportDatesPartDataSerialized : YearReportPartData.YearReportPartDataSerialized
        {
            public YearReportPartIntData DatesStartedNb { get; set; }
            public YearReportPartIntData DatesFailedNb { get; set; }
            public YearReportPartIntData DatesFailedPassivelyNb { get; set; }

            public YearReportPartIntData CouplesSeparatedNb { get; set; }
            public YearReportPartIntData CouplesSeparatedNbIfLoverDead { get; set; }

            public int MarriedCouplesNb { get; set; }
            public CoupleProducedResources CouplesTotalProducedResources { get; set; }
            public List<MarriedCoupleProducedResources> CouplesResourcesProduced { get; set; }

            public override YearReportPartData CreateInstance()
            {
                return new YearReportDatesPartData();
            }
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            // Input of any other serialized type leaves this object unchanged. Saved references
            // are assigned directly, so a property saved as null becomes null here.
            var loadSerializedData = serializedData as YearReportDatesPartDataSerialized;
            if(loadSerializedData != null)
            {
                Id = loadSerializedData.Id;

                DatesStartedNb = loadSerializedData.DatesStartedNb;
                DatesFailedNb = loadSerializedData.DatesFailedNb;
                DatesFailedPassivelyNb = loadSerializedData.DatesFailedPassivelyNb;

                CouplesSeparatedNb = loadSerializedData.CouplesSeparatedNb;
                CouplesSeparatedNbIfLoverDead = loadSerializedData.CouplesSeparatedNbIfLoverDead;

                MarriedCouplesNb = loadSerializedData.MarriedCouplesNb;

                CouplesTotalProducedResources = loadSerializedData.CouplesTotalProducedResources;
                CouplesResourcesProduced = loadSerializedData.CouplesResourcesProduced;
            }
        }
    }

    /// <summary>
    /// Stores the resources produced by one couple, identified by CoupleId, which the report part
    /// sets from Couple.Id.
    /// </summary>
    public class MarriedCoupleProducedResources
    {
        public string CoupleId { get; set; }
        public CoupleProducedResources ProducedResources { get; set; } = new CoupleProducedResources();

        public MarriedCoupleProducedResources DeepCopy()
        {
            return new MarriedCoupleProducedResources()
            {
                CoupleId = CoupleId,
                ProducedResources = this.ProducedResources.DeepCopy()
            };
        }

        /// <summary>
        /// Information about this married couple
        /// </summary>
        /// <returns></returns>
        public string DebugInfo()
        {
            string debugInfo = string.Empty;

            debugInfo += "couple: " + CoupleId;
            // The text is "couple: " followed by the id, then one ", resource: …, amount: …" pair
            // per produced resource.
            if (ProducedResources.Resources.Count > 0)
            {
                for (int i = 0; i < ProducedResources.Resources.Count; i++)
                {
                    debugInfo += string.Format(", resource: {0}, amount: {1}", ProducedResources.Resources[i].ResourceId, ProducedResources.Resources[i].Amount);
                }
            }

            return debugInfo;
        }
    }

    /// <summary>
    /// One resource id with its summed amount.
    /// </summary>
    public class CoupleProducedResource
    {
        public string ResourceId { get; set; }
        public int Amount { get; set; }
    }

    /// <summary>
    /// A resource list in which each resource id appears once, as long as entries are added only
    /// through IncrementResourceAmount.
    /// </summary>
    public class CoupleProducedResources
    {
        public List<CoupleProducedResource> Resources { get; set; } = new List<CoupleProducedResource>();

        public CoupleProducedResources DeepCopy()
        {
            CoupleProducedResources copy = new CoupleProducedResources();
            for (int i = 0; i < Resources.Count; i++)
            {
                copy.Resources.Add(new CoupleProducedResource() { ResourceId = Resources[i].ResourceId, Amount = Resources[i].Amount });
            }

            return copy;
        }

        /// <summary>
        /// For example, Resources holding wood 3 plus an input of wood 2 and stone 1 gives wood 5
        /// and a newly appended stone 1. A null Resources list is recreated first.
        /// </summary>
        public void IncrementResourceAmount(Kingdom.Run.Resource.ResourceAmount[] resourcesToAdd)
        {
            if (Resources == null)
            {
                Resources = new List<CoupleProducedResource>();
            }

            bool isFound = false;
            int j = 0;
            for (int i = 0; i < resourcesToAdd.Length; i++)
            {
                isFound = false;
                j = 0;
                // Every existing entry is scanned. Because an entry appended earlier in the outer
                // loop is seen here, repeated ids in the input merge: wood 2 and wood 1 added to
                // an empty list give a single wood 3.
                for (; j < Resources.Count; j++)
                {
                    if (Resources[j].ResourceId == resourcesToAdd[i].Resource.Id)
                    {
                        isFound = true;
                        Resources[j].Amount += resourcesToAdd[i].Amount;
                    }
                }

                if (isFound == false)
                {
                    Resources.Add(new CoupleProducedResource() { ResourceId = resourcesToAdd[i].Resource.Id, Amount = resourcesToAdd[i].Amount });
                }
            }
        }

        /// <summary>
        /// Formats each entry with textToFormat, taking the id as {0} and the amount as {1}, and
        /// joins the results with ", ". For example, "{1} {0}" over wood 5 and stone 1 gives "5
        /// wood, 1 stone". An empty list gives an empty string.
        /// </summary>
        public string GetProducedResourcesAsStr(string textToFormat)
        {
            string produced = string.Empty;

            if (Resources.Count > 0)
            {
                for (int i = 0; i < Resources.Count; i++)
                {
                    produced += string.Format(textToFormat, Resources[i].ResourceId, Resources[i].Amount) + ", ";
                }
                // Drops the trailing ", " left after the last entry.
                produced = produced.Remove(produced.Length - 2);
            }

            return produced;
        }

        public void Reset()
        {
            Resources.Clear();
        }
    }
}
