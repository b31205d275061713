/*
 * Year report record of villager statistics: adult, female and male counts, per-class amounts, and
 * births, deaths, villagers and weddings figures, all stored as JSON through Unity's JsonUtility.
 * Init replaces all eight fields, and the list and the figures objects are kept by reference.
 * InitFromJson parses into a temporary object and copies every field back through Init. Reset does
 * nothing, so the values stay until the next Init.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Town.YearReport.Part.CsvData
{
    public class YearReportVillagersCsvData : YearReportCsvData
    {
        [SerializeField]
        private int adultsNb;

        [SerializeField]
        private YearReportPartIntData birthsNb = new YearReportPartIntData();

        /// <summary>
        /// Has no initializer, so it stays null until Init assigns it.
        /// </summary>
        [SerializeField]
        private List<CsvDataTextAndAmount> classesAmounts;

        [SerializeField]
        private YearReportPartIntData deathsNb = new YearReportPartIntData();

        [SerializeField]
        private int femalesNb;

        [SerializeField]
        private int malesNb;

        [SerializeField]
        private YearReportPartIntData villagersNb = new YearReportPartIntData();

        [SerializeField]
        private YearReportPartIntData weddingsNb = new YearReportPartIntData();

        public int AdultsNb => adultsNb;

        public YearReportPartIntData BirthsNb => birthsNb;

        public List<CsvDataTextAndAmount> ClassesAmounts => classesAmounts;

        public YearReportPartIntData DeathsNb => deathsNb;

        public int FemalesNb => femalesNb;

        public int MalesNb => malesNb;

        public YearReportPartIntData VillagersNb => villagersNb;

        public YearReportPartIntData WeddingsNb => weddingsNb;

        /// <summary>
        /// Overwrites every field; the classes list and the four figures objects are shared with
        /// the caller, not copied.
        /// </summary>
        public void Init(
            int adults,
            YearReportPartIntData births,
            List<CsvDataTextAndAmount> classes,
            YearReportPartIntData deaths,
            int females,
            int males,
            YearReportPartIntData villagers,
            YearReportPartIntData weddings)
        {
            adultsNb = adults;
            birthsNb = births;
            classesAmounts = classes;
            deathsNb = deaths;
            femalesNb = females;
            malesNb = males;
            villagersNb = villagers;
            weddingsNb = weddings;
        }

        public override void InitFromJson(string json)
        {
            YearReportVillagersCsvData dataFromJson = JsonUtility.FromJson<YearReportVillagersCsvData>(json);

            // Arguments are passed in the same order as Init's parameters; changing one order
            // without the other would put values into the wrong fields.
            Init(
                dataFromJson.AdultsNb,
                dataFromJson.BirthsNb,
                dataFromJson.ClassesAmounts,
                dataFromJson.DeathsNb,
                dataFromJson.FemalesNb,
                dataFromJson.MalesNb,
                dataFromJson.villagersNb,
                dataFromJson.WeddingsNb);
        }

        /// <summary>
        /// Nothing is cleared; every count and reference keeps its last value.
        /// </summary>
        public override void Reset()
        {
        }

        public override string ToJsonFormat() => JsonUtility.ToJson(this);
    }
}
