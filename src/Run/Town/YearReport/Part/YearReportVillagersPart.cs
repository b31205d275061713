/*
 * Builds the villagers section of the yearly report from two kinds of numbers. Listeners count
 * births, deaths and weddings as they happen, raising both the current-year and all-years totals.
 * UpdateCurrentData takes a snapshot of the living population from the TownManager: the total,
 * adults, females, males and counts per configured class. Both end up in
 * YearReportVillagersPartData, which FillReportLinesFromData turns into a header, a JSON line and
 * one formatted line per figure. The class counts live both in this asset's classesAmounts array
 * and in the data's list, matched by position.
 */
using System;
using System.Collections.Generic;
using Kingdom.Run.Couple;
using Kingdom.Run.Town.YearReport.Part.CsvData;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Identity;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Town.YearReport.Part
{
    /// <summary>
    /// One configured villager class, the text id for its report line, and this year's count of
    /// living villagers in that class.
    /// </summary>
    [Serializable]
    public struct YearReportClassAmount
    {
        public string TextId;
        public Villager.Class.Class VillagerClass;
        public int Amount { get; set; }

        public void Reset()
        {
            Amount = 0;
        }
    }

    [CreateAssetMenu(fileName = "Year Report Villagers", menuName = "Kingdom/Year Report/Part/Villagers", order = 0)]
    public class YearReportVillagersPart : YearReportPart
    {
        private YearReportVillagersCsvData csvData = new YearReportVillagersCsvData();

        [SerializeField]
        private string adultsNbTextId;

        [SerializeField]
        private string birthsNbTextId;

        [SerializeField]
        private string deathsNbTextId;

        [SerializeField]
        private string femalesNbTextId;

        [SerializeField]
        private string malesNbTextId;

        [SerializeField]
        private string totalVillagersTextId;

        [SerializeField]
        private string weddingsNbTextId;

        /// <summary>
        /// The entries are structs, so they must be changed through the array index, as the loops
        /// here do; changing a copy would leave the array untouched.
        /// </summary>
        [Header("Villagers classes"), SerializeField]
        private YearReportClassAmount[] classesAmounts;

        public YearReportVillagersPartData VillagerData => Data as YearReportVillagersPartData;

        /// <summary>
        /// The birth and wedding events are static and shared by all instances, while removals come
        /// from the TownManager's villager owner, so a TownManager must exist when listeners are
        /// added.
        /// </summary>
        public override void AddListeners()
        {
            VillagersOwner.OnVillagerBirth += IncrementVillagerBirthNb;

            TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerRemoved += IncrementVillagerDeathNb;

            MarriedCouple.OnVillagersMarried += IncrementVillagersWeddingNb;
        }

        public override void CompileReportPart()
        {
            UpdateCurrentData();
            FillReportLinesFromData(VillagerData);
        }

        public override void CompileReportPartFromData(YearReportPartData data)
        {
            FillReportLinesFromData(data as YearReportVillagersPartData);
        }

        public override void Copy(YearReportPart part)
        {
            base.Copy(part);
            YearReportVillagersPart villagersPart = part as YearReportVillagersPart;
            this.adultsNbTextId = villagersPart.adultsNbTextId;
            this.birthsNbTextId = villagersPart.birthsNbTextId;
            this.deathsNbTextId = villagersPart.deathsNbTextId;
            this.femalesNbTextId = villagersPart.femalesNbTextId;
            this.malesNbTextId = villagersPart.malesNbTextId;
            this.totalVillagersTextId = villagersPart.totalVillagersTextId;
            this.weddingsNbTextId = villagersPart.weddingsNbTextId;
            this.classesAmounts = villagersPart.classesAmounts;
        }

        public override YearReportPart CreateInstance()
        {
            return CreateInstance<YearReportVillagersPart>();
        }

        /// <summary>
        /// The instance event is left only when a TownManager still exists; the static events need
        /// no instance.
        /// </summary>
        public override void RemoveListeners()
        {
            VillagersOwner.OnVillagerBirth -= IncrementVillagerBirthNb;

            if (TPSingleton<TownManager>.Exist())
                TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerRemoved -= IncrementVillagerDeathNb;

            MarriedCouple.OnVillagersMarried -= IncrementVillagersWeddingNb;
        }

        public override void ResetAllYearsData()
        {
            VillagerData.ResetAllYearsData();
        }

        /// <summary>
        /// Clears the lines, calls the data's current-year reset and zeroes the class counts; the
        /// all-years values are handled separately by ResetAllYearsData.
        /// </summary>
        public override void ResetCurrentYearData()
        {
            ResetReportLines();
            VillagerData.ResetCurrentYearData();

            for (int i = 0; i < classesAmounts.Length; ++i)
            {
                classesAmounts[i].Reset();
            }
        }

        public override void UpdateCurrentData()
        {
            int newAdultsNb = 0;
            int newFemalesNb = 0;
            int newMalesNb = 0;

            // The current value is the living count and the all-years value is the size of the
            // villager history, for example 12 living out of 30 ever recorded.
            VillagerData.VillagersNb.ChangeData(TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count, TPSingleton<TownManager>.Instance.VillagerOwner.VillagersHistory.Count);

            int j = 0;
            // Counts restart from zero on each snapshot, so repeated compiles in one year do not
            // add up.
            for (j = 0; j < classesAmounts.Length; ++j)
            {
                classesAmounts[j].Amount = 0;
            }

            List<CsvDataTextAndAmount> newClassesAmounts = new List<CsvDataTextAndAmount>();
            int livingVillagersCount = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count;
            Villager.Class.Class currentClass;
            for (int i = 0; i < livingVillagersCount; ++i)
            {
                if (TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i].Identity.PhysicalIdentity.Female)
                    newFemalesNb++;
                else
                    newMalesNb++;

                // Only the Adult age step counts here, while every living villager is counted as
                // either female or male, so females plus males equals the living count.
                if (TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i].Identity.PhysicalIdentity.PhysicalAging.CurrentStepId == AgeStepId.Adult)
                    newAdultsNb++;

                currentClass = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i].ClassesOwner.CurrentClass;
                j = 0;
                // A villager adds one to each entry whose class Id equals its current class, and
                // to none when no entry matches. For example, classes Farmer and Soldier with
                // three farmers and one soldier give 3 and 1.
                for (j = 0; j < classesAmounts.Length; ++j)
                {
                    if (classesAmounts[j].VillagerClass.Id == currentClass.Id)
                    {
                        classesAmounts[j].Amount++;
                    }
                }
            }

            j = 0;
            // The list follows the array order, which FillReportLinesFromData relies on to pair
            // each amount with its text id.
            for (j = 0; j < classesAmounts.Length; ++j)
            {
                newClassesAmounts.Add(new CsvDataTextAndAmount()
                {
                    Text = classesAmounts[j].VillagerClass.Id,
                    Amount = classesAmounts[j].Amount
                });
            }

            VillagerData.Init(Id, newAdultsNb, newClassesAmounts, newFemalesNb, newMalesNb);
        }

        protected void IncrementVillagerBirthNb(Villager.Villager aVillager)
        {
            VillagerData.BirthsNb.CurrentYearData++;
            VillagerData.BirthsNb.AllYearsData++;
        }

        /// <summary>
        /// A removal counts as a death only when the villager is dead; other removals leave the
        /// counters alone.
        /// </summary>
        protected void IncrementVillagerDeathNb(Villager.Villager aVillager)
        {
            if (aVillager.IsDead)
            {
                VillagerData.DeathsNb.CurrentYearData++;
                VillagerData.DeathsNb.AllYearsData++;
            }
        }

        protected void IncrementVillagersWeddingNb(Villager.Villager villagerA, Villager.Villager villagerB)
        {
            VillagerData.WeddingsNb.CurrentYearData++;
            VillagerData.WeddingsNb.AllYearsData++;
        }

        /// <summary>
        /// Line order: header, JSON, blank, total (this year and all years), adults, females,
        /// males, one line per class, births, deaths, weddings, then a blank.
        /// </summary>
        protected void FillReportLinesFromData(YearReportVillagersPartData data)
        {
            AddReportLine(TextsOwner.GetText(HeaderTextId));

            csvData.Init(data.AdultsNb, data.BirthsNb, data.ClassesAmounts, data.DeathsNb, data.FemalesNb, data.MalesNb, data.VillagersNb, data.WeddingsNb);
            AddReportLine(csvData.ToJsonFormat());
            AddReportLine(string.Empty);

            AddReportLine(TextsOwner.Format(totalVillagersTextId, data.VillagersNb.CurrentYearData, data.VillagersNb.AllYearsData));
            AddReportLine(TextsOwner.Format(adultsNbTextId, data.AdultsNb));
            
            AddReportLine(TextsOwner.Format(femalesNbTextId, data.FemalesNb));
            AddReportLine(TextsOwner.Format(malesNbTextId, data.MalesNb));

            // Entry i of the data is written with the text id of classesAmounts[i], so data from a
            // save must list classes in this asset's order and have no more entries than the
            // array.
            for(int i = 0; i < data.ClassesAmounts.Count; ++i)
            {
                AddReportLine(TextsOwner.Format(classesAmounts[i].TextId, data.ClassesAmounts[i].Amount));
            }

            AddReportLine(TextsOwner.Format(birthsNbTextId, data.BirthsNb.CurrentYearData, data.BirthsNb.AllYearsData));
            AddReportLine(TextsOwner.Format(deathsNbTextId, data.DeathsNb.CurrentYearData, data.DeathsNb.AllYearsData));
            AddReportLine(TextsOwner.Format(weddingsNbTextId, data.WeddingsNb.CurrentYearData, data.WeddingsNb.AllYearsData));

            AddReportLine(string.Empty);
        }

        protected override void InitData()
        {
            if (Data == null)
            {
                Data = new YearReportVillagersPartData()
                {
                    Id = Id
                };
            }
        }
    }
}
