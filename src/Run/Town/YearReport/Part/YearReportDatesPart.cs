/*
 * Keeps the yearly dating and marriage statistics for the town's year report and turns them into
 * report lines. Handlers attached by AddListeners count started, failed and passively failed
 * dates, couple break-ups and resources produced by married couples. Each counter is written to
 * both its current-year and its all-years value in the shared YearReportDatesPartData.
 * CompileReportPart first samples the number of married couples from the living villagers, then
 * renders the data. The rendered output is a header, a JSON line built from the CSV data, the
 * formatted summary lines, and one block per couple. InitData must have created Data before any
 * handler or reset runs, and every AddListeners call must be matched by one RemoveListeners call.
 */
using System.Collections.Generic;
using TPLib;
using UnityEngine;

using Kingdom.Run.Couple;
using Kingdom.Run.Couple.Affection;
using Kingdom.Run.Resource;
using Kingdom.Run.Town.YearReport.Part.CsvData;
using Kingdom.Run.Villager;

namespace Kingdom.Run.Town.YearReport.Part
{
    /// <summary>
    /// The text id fields below are set on each asset and are transferred to a fresh instance only
    /// by Copy.
    /// </summary>
    [CreateAssetMenu(fileName = "Year Report Dates", menuName = "Kingdom/Year Report/Part/Dates")]
    /// <summary>
    /// Part of the report about the dates and couples of the finished months
    /// </summary>
    public class YearReportDatesPart : YearReportPart
    {
        /// <summary>
        /// Each of these format ids receives two values: the current-year count and the all-years
        /// count.
        /// </summary>
        [SerializeField] private string datesStartedNbTextId = default, datesFailedNbTextId = default, datesFailedPassivelyNbTextId = default;

        /// <summary>
        /// coupleProducedResourceTextId is a per-resource format taking the resource id and the
        /// amount. The string GetProducedResourcesAsStr joins from it fills
        /// coupleAllProducedResourcesTextId and couplesTotalProducedResourcesNbTextId.
        /// </summary>
        [SerializeField] private string coupleNameTextId = default, coupleAffectionTextId = default,
                    coupleProducedResourceTextId = default, coupleAllProducedResourcesTextId = default, coupleSeparatedNbTextId = default, coupleSeparatedNbIfLoverDeadTextId = default;

        /// <summary>
        /// couplesTotalNbTextId receives a single value, the married couple count, rather than a
        /// current and all-years pair.
        /// </summary>
        [SerializeField] private string couplesTotalNbTextId = default, couplesTotalProducedResourcesNbTextId = default;
        public YearReportDatesPartData DateData
        {
            // The `as` cast yields null while Data is unset or holds another data type, so every
            // handler and reset below relies on InitData having run.
            get { return Data as YearReportDatesPartData; }
        }

        /// <summary>
        /// The events are reached through their type names. Adding the same handler twice makes it
        /// run twice per event, which would double every count.
        /// </summary>
        public override void AddListeners()
        {          
            DatingSpace.OnVillagersDateStarted += IncrementDateStartedNb;
            DatingSpace.OnVillagersDateStopped += IncrementDateFailedNb;

            MarriedCouple.OnBeforeBreakingUp += IncrementMarriedCoupleBreakupNb;

            CoupleAffection.OnMarriedCoupleResourcesProduced += IncrementResourcesProducedNb;
        }

        public override void CompileReportPart()
        {
            // The married couple count is not tracked by events, so it is refreshed here just
            // before rendering.
            UpdateCurrentData();
            FillReportLinesFromData(DateData);
        }

        public override void CompileReportPartFromData(YearReportPartData data)
        {
            // Renders a stored data object as it is, without refreshing MarriedCouplesNb. The
            // object must be a YearReportDatesPartData.
            FillReportLinesFromData(data as YearReportDatesPartData);
        }

        public override void Copy(YearReportPart part)
        {
            base.Copy(part);

            // The cast assumes part is a YearReportDatesPart. Only the text ids are copied here,
            // after the base fields.
            YearReportDatesPart copyPart = part as YearReportDatesPart;

            datesStartedNbTextId = copyPart.datesStartedNbTextId;
            datesFailedNbTextId = copyPart.datesFailedNbTextId;
            datesFailedPassivelyNbTextId = copyPart.datesFailedPassivelyNbTextId;

            coupleNameTextId = copyPart.coupleNameTextId;
            coupleAffectionTextId = copyPart.coupleAffectionTextId;
            coupleProducedResourceTextId = copyPart.coupleProducedResourceTextId;
            coupleAllProducedResourcesTextId = copyPart.coupleAllProducedResourcesTextId;
            coupleSeparatedNbTextId = copyPart.coupleSeparatedNbTextId;
            coupleSeparatedNbIfLoverDeadTextId = copyPart.coupleSeparatedNbIfLoverDeadTextId;

            couplesTotalNbTextId = copyPart.couplesTotalNbTextId;
            couplesTotalProducedResourcesNbTextId = copyPart.couplesTotalProducedResourcesNbTextId;
        }

        public override YearReportPart CreateInstance()
        {
            // Returns a new asset instance with default text ids. Copy fills them in.
            return CreateInstance<YearReportDatesPart>();
        }

        public override void RemoveListeners()
        {
            DatingSpace.OnVillagersDateStarted -= IncrementDateStartedNb;
            DatingSpace.OnVillagersDateStopped -= IncrementDateFailedNb;

            MarriedCouple.OnBeforeBreakingUp -= IncrementMarriedCoupleBreakupNb;

            CoupleAffection.OnMarriedCoupleResourcesProduced -= IncrementResourcesProducedNb;
        }

        public override void ResetAllYearsData()
        {
            // Only the all-years halves of the counters are cleared. See
            // YearReportDatesPartData.ResetAllYearsData.
            DateData.ResetAllYearsData();
        }

        public override void ResetCurrentYearData()
        {
            // The rendered lines are cleared before the data, so the next compile starts from an
            // empty report.
            ResetReportLines();
            DateData.ResetCurrentYearData();
        }

        public override void UpdateCurrentData()
        {
            DateData.MarriedCouplesNb = GetMarriedCouplesNb();
        }

        /// <summary>
        /// Gets married couple by id. returns null if not in the list
        /// </summary>
        /// <param name="coupleId"></param>
        /// <param name="couplesProducedResources"></param>
        /// <returns></returns>
        protected MarriedCoupleProducedResources GetMarriedCoupleResourcesProduced(string coupleId, List<MarriedCoupleProducedResources> couplesProducedResources)
        {
            return couplesProducedResources.Find(aCouple => aCouple.CoupleId == coupleId);
        }

        /// <summary>
        /// Count how many couples are married
        /// </summary>
        /// <returns></returns>
        protected int GetMarriedCouplesNb()
        {
            // A villager adds one only if they are the owner of their family's married couple and
            // that couple is married. For example, a married owner and spouse plus one single
            // villager give a count of 1.
            int count = 0;

            for (int i = 0; i < TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count; i++)
            {
                if (TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i].Family.MarriedCouple.IsOwner(TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i])
                    && TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i].Family.MarriedCouple.IsMarried()
                    )
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Neither villager is used. Each started date adds one to both the current-year and the
        /// all-years counter.
        /// </summary>
        protected void IncrementDateStartedNb(Villager.Villager firstVillager, Villager.Villager secondVillager)
        {
            DateData.DatesStartedNb.CurrentYearData++;
            DateData.DatesStartedNb.AllYearsData++;
        }

        protected void IncrementDateFailedNb(Villager.Villager firstVillager, Villager.Villager secondVillager, DatingStopReason reason)
        {
            // Every stop reason except a successful wedding counts as a failed date.
            if(reason != DatingStopReason.VillagersWeddingSuccess)
            {
                DateData.DatesFailedNb.CurrentYearData++;
                DateData.DatesFailedNb.AllYearsData++;
            }                   

            // The listed reasons also count as passive failures, so passive failures are always a
            // subset of failed dates. For example, VillagerExiled raises both counters.
            // VillagersWeddingSuccess raises neither, and any unlisted reason raises only the
            // failed count.
            switch (reason)
            {
                case DatingStopReason.VillagerExiled:
                case DatingStopReason.AnEvent:
                case DatingStopReason.DateLevelBelow0:
                case DatingStopReason.DateFailed:
                case DatingStopReason.DateAborted:
                    DateData.DatesFailedPassivelyNb.CurrentYearData++;
                    DateData.DatesFailedPassivelyNb.AllYearsData++;
                    break;
            }
        }

        /// <summary>
        /// Every break-up counts, whatever breakUpSource is. It counts a second time, in the
        /// lover-dead counter, when either member is already dead.
        /// </summary>
        protected void IncrementMarriedCoupleBreakupNb(MarriedCouple couple, MarriedCouple.EBreakUpSource breakUpSource)
        {
            DateData.CouplesSeparatedNb.CurrentYearData++;
            DateData.CouplesSeparatedNb.AllYearsData++;

            if(couple.Owner.IsDead || couple.Partner.IsDead)
            {
                DateData.CouplesSeparatedNbIfLoverDead.CurrentYearData++;
                DateData.CouplesSeparatedNbIfLoverDead.AllYearsData++;
            }
        }

        protected void IncrementResourcesProducedNb(Couple.Couple marriedCouple, ResourceAmount[] resourcesAmount)
        {            
            // The production is added to the town-wide total first, then to the entry for this
            // couple.
            DateData.CouplesTotalProducedResources.IncrementResourceAmount(resourcesAmount);

            // Entries are keyed by Couple.Id. The report later looks them up by the owner
            // villager's Family.Id, and any entry left unmatched is still listed by its id at the
            // end.
            var marriedCouplesResourcesProduced = DateData.CouplesResourcesProduced.Find(aCouple => aCouple.CoupleId == marriedCouple.Id);

            if(marriedCouplesResourcesProduced != null)
            {
                marriedCouplesResourcesProduced.ProducedResources.IncrementResourceAmount(resourcesAmount);
            }
            else
            {
                // The first production by a couple creates its entry. Later productions merge into
                // that entry.
                MarriedCoupleProducedResources couple = new MarriedCoupleProducedResources()
                {
                    CoupleId = marriedCouple.Id,
                    ProducedResources = new CoupleProducedResources()                    
                };
                couple.ProducedResources.IncrementResourceAmount(resourcesAmount);

                DateData.CouplesResourcesProduced.Add(couple);
            }            
        }

        /// <summary>
        /// Emits, in order: the header, the JSON line, a blank line, the summary lines, a blank
        /// line, one block per married owner among the living villagers, the leftover
        /// produced-resource entries, and a final blank line.
        /// </summary>
        protected void FillReportLinesFromData(YearReportDatesPartData data)
        {
            AddReportLine(TextsOwner.GetText(HeaderTextId));

            // Converts the town-wide resource totals into text and amount pairs for the CSV data.
            List<CsvDataTextAndAmount> producedResources = new List<CsvDataTextAndAmount>();
            for (int i = 0; i < data.CouplesTotalProducedResources.Resources.Count; i++)
            {
                producedResources.Add(new CsvDataTextAndAmount()
                {
                    Text = data.CouplesTotalProducedResources.Resources[i].ResourceId,
                    Amount = data.CouplesTotalProducedResources.Resources[i].Amount
                });
            }

            // The single csvData instance is re-initialised on every call, so it always reflects
            // the data being rendered.
            csvData.Init(data.DatesStartedNb, data.DatesFailedNb, data.DatesFailedPassivelyNb, data.CouplesSeparatedNb, data.CouplesSeparatedNbIfLoverDead, data.MarriedCouplesNb, producedResources);
            AddReportLine(csvData.ToJsonFormat());          

            //display as message        
            AddReportLine(string.Empty);
            AddReportLine(TextsOwner.Format(datesStartedNbTextId, data.DatesStartedNb.CurrentYearData, data.DatesStartedNb.AllYearsData));
            AddReportLine(TextsOwner.Format(datesFailedNbTextId, data.DatesFailedNb.CurrentYearData, data.DatesFailedNb.AllYearsData));
            AddReportLine(TextsOwner.Format(datesFailedPassivelyNbTextId, data.DatesFailedPassivelyNb.CurrentYearData, data.DatesFailedPassivelyNb.AllYearsData));

            AddReportLine(TextsOwner.Format(couplesTotalNbTextId, data.MarriedCouplesNb));
            AddReportLine(TextsOwner.Format(couplesTotalProducedResourcesNbTextId, data.CouplesTotalProducedResources.GetProducedResourcesAsStr(TextsOwner.GetText(coupleProducedResourceTextId))));

            AddReportLine(TextsOwner.Format(coupleSeparatedNbTextId, data.CouplesSeparatedNb.CurrentYearData, data.CouplesSeparatedNb.AllYearsData));
            AddReportLine(TextsOwner.Format(coupleSeparatedNbIfLoverDeadTextId, data.CouplesSeparatedNbIfLoverDead.CurrentYearData, data.CouplesSeparatedNbIfLoverDead.AllYearsData));
            AddReportLine(string.Empty);

            Villager.Villager villager;
            MarriedCoupleProducedResources resources;

            // Matched entries are removed from this deep copy so that each entry is printed only
            // once. Copying keeps those removals from touching the stored data list.
            List<MarriedCoupleProducedResources> copyCouples = new List<MarriedCoupleProducedResources>();
            if(data.CouplesResourcesProduced.Count > 0)
            {
                for (int i = 0; i < data.CouplesResourcesProduced.Count; i++)
                {
                    copyCouples.Add(data.CouplesResourcesProduced[i].DeepCopy());
                }
            }            

            // Couples are taken from the current living villagers even when rendering stored data,
            // so names and affection show the present state.
            for (int i = 0; i < TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers.Count; i++)
            {
                villager = TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i];

                if (villager.Family.MarriedCouple.IsOwner(TPSingleton<TownManager>.Instance.VillagerOwner.LivingVillagers[i])
                    && villager.Family.MarriedCouple.IsMarried()
                    )
                {
                    AddReportLine(TextsOwner.Format(coupleNameTextId, villager.Family.Id));
                    AddReportLine(TextsOwner.Format(coupleAffectionTextId, villager.Family.MarriedCouple.CoupleAffection.GetAffection(false)));

                    resources = GetMarriedCoupleResourcesProduced(villager.Family.Id, copyCouples);

                    // A married couple with no recorded production gets only its name and
                    // affection lines.
                    if(resources != null)
                    {
                        AddReportLine(TextsOwner.Format(coupleAllProducedResourcesTextId, resources.ProducedResources.GetProducedResourcesAsStr(TextsOwner.GetText(coupleProducedResourceTextId))));
                        copyCouples.Remove(resources);
                    }                    
                }
            }

            // Entries not matched above, for example couples no longer married or with no living
            // owner, get a name line using their couple id and a resources line, but no affection
            // line.
            for (int i = 0; i < copyCouples.Count; i++)
            {
                AddReportLine(TextsOwner.Format(coupleNameTextId, copyCouples[i].CoupleId));
                AddReportLine(TextsOwner.Format(coupleAllProducedResourcesTextId, copyCouples[i].ProducedResources.GetProducedResourcesAsStr(TextsOwner.GetText(coupleProducedResourceTextId))));
            }

            AddReportLine(string.Empty);
        }

        protected override void InitData()
        {
            // Data is created only when missing, so data already assigned (for example by loading)
            // is kept. The part's Id is copied into it.
            if(Data == null)
            {
                Data = new YearReportDatesPartData()
                {
                    Id = Id
                };
            }
        }

        /// <summary>
        /// A single instance is reused across compiles and re-initialised each time.
        /// </summary>
        private YearReportDatesCsvData csvData = new YearReportDatesCsvData();
    }
}
