/*
 * Year report record of dating and couple statistics, made of serialized private fields so that
 * Unity's JsonUtility can convert it to and from JSON. ToJsonFormat writes those fields.
 * InitFromJson parses into a temporary object and copies the values back through Init, so this
 * instance stays the one in use. Reset only empties the produced-resources list and leaves the
 * counters and the married-couples count as they were.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Town.YearReport.Part.CsvData
{
    public class YearReportDatesCsvData : YearReportCsvData
    {
        /// <summary>
        /// The counters start as new objects, so a fresh record has non-null values until Init
        /// replaces them.
        /// </summary>
        [SerializeField]
        private YearReportPartIntData datesStartedNb = new YearReportPartIntData();

        [SerializeField]
        private YearReportPartIntData datesFailedNb = new YearReportPartIntData();

        [SerializeField]
        private YearReportPartIntData datesFailedPassivelyNb = new YearReportPartIntData();

        [SerializeField]
        private YearReportPartIntData couplesSeparatedNb = new YearReportPartIntData();

        [SerializeField]
        private YearReportPartIntData couplesSeparatedNbIfLoverDead = new YearReportPartIntData();

        [SerializeField]
        private int marriedCouplesNb;

        /// <summary>
        /// Has no initializer, so it stays null until Init or Reset assigns it.
        /// </summary>
        [SerializeField]
        private List<CsvDataTextAndAmount> producedResourcesNb;

        public YearReportPartIntData DatesStartedNb => datesStartedNb;

        public YearReportPartIntData DatesFailedNb => datesFailedNb;

        public YearReportPartIntData DatesFailedPassivelyNb => datesFailedPassivelyNb;

        public YearReportPartIntData CouplesSeparatedNb => couplesSeparatedNb;

        public YearReportPartIntData CouplesSeparatedNbIfLoverDead => couplesSeparatedNbIfLoverDead;

        public int MarriedCouplesNb => marriedCouplesNb;

        public List<CsvDataTextAndAmount> ProducedResourcesNb => producedResourcesNb;

        /// <summary>
        /// Stores the given objects and list by reference; later changes the caller makes to them
        /// show up in this record.
        /// </summary>
        public void Init(YearReportPartIntData datesStarted, YearReportPartIntData datesFailed, YearReportPartIntData datesPassivelyFailed, YearReportPartIntData couplesSeparated, YearReportPartIntData couplesSeparatedByDeath, int marriedCouples, List<CsvDataTextAndAmount> producedResources)
        {
            datesStartedNb = datesStarted;
            datesFailedNb = datesFailed;
            datesFailedPassivelyNb = datesPassivelyFailed;
            couplesSeparatedNb = couplesSeparated;
            couplesSeparatedNbIfLoverDead = couplesSeparatedByDeath;
            marriedCouplesNb = marriedCouples;
            producedResourcesNb = producedResources;
        }

        public override void InitFromJson(string json)
        {
            // The parsed object is only a carrier; its values are moved onto this instance through
            // Init.
            YearReportDatesCsvData dataFromJson = JsonUtility.FromJson<YearReportDatesCsvData>(json);

            Init(
                dataFromJson.DatesStartedNb,
                dataFromJson.DatesFailedNb,
                dataFromJson.DatesFailedPassivelyNb,
                dataFromJson.CouplesSeparatedNb,
                dataFromJson.CouplesSeparatedNbIfLoverDead,
                dataFromJson.MarriedCouplesNb,
                dataFromJson.ProducedResourcesNb);
        }

        /// <summary>
        /// Creates the list if it does not exist yet, or empties it in place; every other field is
        /// left unchanged.
        /// </summary>
        public override void Reset()
        {
            if (producedResourcesNb == null)
            {
                producedResourcesNb = new List<CsvDataTextAndAmount>();
            }
            else
            {
                producedResourcesNb.Clear();
            }
        }

        public override string ToJsonFormat() => JsonUtility.ToJson(this);
    }
}
