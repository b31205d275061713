/*
 * Each test builds a three-year run at forty days a second and a town holding only Wood. It then
 * builds a year report copied from a template whose first part is always the resources part. The
 * report writes into its own folder under Unity's persistent data path. Time passes in one-second
 * steps, and ten seconds, 400 days, is enough to cross the first new year. The tests check the
 * kept year data, the written text lines, a save and load halfway through a year, and the CSV
 * export.
 */
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Town.YearReport;
using Kingdom.Run.Town.YearReport.Part;
using Kingdom.Run.Town.YearReport.Part.CsvPart;
using Kingdom.Tests.Villager;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Town
{
    /// <summary>
    /// The year report: at each new year the town's figures are written to the report log and
    /// kept for the save; the CSV exporter turns the log into one column per year.
    /// </summary>
    public class YearReportTests : WorldTest
    {
        /// <summary>
        /// A new GUID per test instance gives each test its own report folder, and Dispose deletes
        /// that folder.
        /// </summary>
        private readonly string folder = "TownTests" + Guid.NewGuid().ToString("N");
        private readonly TimeManager time;
        private readonly TownManager town;

        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a fresh clock and town.
        /// </summary>
        public YearReportTests()
        {
            time = TownWorld.Time(3, TownWorld.FortyDays);
            town = TownWorld.Town(TownWorld.Resource("Wood"));
        }

        /// <summary>
        /// The null check covers tests that never call Report, where the town has no report owner.
        /// </summary>
        public override void Dispose()
        {
            // The villagers part listens to every birth and wedding until its listeners go.
            town.YearReportOwner?.RemoveAllPartsListeners();
            // The folder is deleted only after the base teardown has run.
            base.Dispose();
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
        }

        private string Folder => Path.Combine(UnityEngine.Application.persistentDataPath, folder);

        /// <summary>
        /// Reading the file on each access means an assertion sees whatever the report last wrote.
        /// </summary>
        private string[] ReportLines => File.ReadAllLines(Path.Combine(Folder, "YearReport.txt"));

        private YearReportOwner Report(params YearReportPart[] otherParts)
        {
            // Keys map to display formats. NewYear fills in the year number ("Year 1"), and Amount
            // fills in a resource id and an amount ("Wood: 12").
            YearReportTextsOwner texts = World.Set(ScriptableObject.CreateInstance<YearReportTextsOwner>(), "textsDictionary", new Dictionary<string, string>
            {
                ["NewGame"] = "New game", ["NewYear"] = "Year {0}", ["Resources"] = "Resources:", ["Amount"] = "{0}: {1}",
                ["Villagers"] = "Villagers:", ["VillagersNb"] = "Villagers"
            });
            YearReportResourcesPart resources = World.Set(ScriptableObject.CreateInstance<YearReportResourcesPart>(), "id", "Resources");
            World.Set(resources, "headerTextId", "Resources");
            World.Set(resources, "resourceAmountTextId", "Amount");
            YearReportFileWriter writer = World.Set(ScriptableObject.CreateInstance<YearReportFileWriter>(), "folderName", folder);
            World.Set(writer, "fileNameWithoutExtension", "YearReport");

            YearReportOwner template = ScriptableObject.CreateInstance<YearReportOwner>();
            World.Set(template, "newGameTextId", "NewGame");
            World.Set(template, "newYearTextId", "NewYear");
            // Prepend places the resources part first, so Parts[0] is resources and any extra
            // part, such as the villagers part, becomes Parts[1].
            World.Set(template, "partsReferences", otherParts.Prepend(resources).ToArray());
            World.Set(template, "textsOwner", texts);
            World.Set(template, "fileWriter", writer);

            YearReportOwner report = ScriptableObject.CreateInstance<YearReportOwner>();
            // The report is a copy of the template. It is placed on the town's YearReportOwner
            // property before Init runs.
            report.Copy(template);
            World.Set(town, "<YearReportOwner>k__BackingField", report);
            report.Init();
            return report;
        }

        /// <summary>
        /// The clock is paused again after the steps, so no time passes between calls.
        /// </summary>
        private void PassTime(int seconds)
        {
            time.Play();
            World.Step(seconds, 1f);
            time.Play(false);
        }

        [Fact]
        public void At_the_new_year_the_year_is_written_to_the_report_and_kept()
        {
            YearReportOwner report = Report();
            town.ResourcesOwner.IncreaseResource("Wood", 12);

            PassTime(10);

            // Ten seconds at 40 days a second is 400 days from 1 January 1001, which lands in
            // February 1002.
            Assert.Equal(1002, time.CurrentDate.Year);
            YearReportAllPartsData year = Assert.Single(report.AllYearsData);
            Assert.True(year.ReportComplete);
            YearReportResourcesPartData resources = (YearReportResourcesPartData)year.GetPartDataFromId("Resources");
            Assert.Equal(12, Assert.Single(resources.ResourcesAmounts).Amount);
            // The file opens with the new-game line, a blank line, the year title, another blank
            // line and the resources header.
            Assert.Equal(new[] { "New game", "", "Year 1", "", "Resources:" }, ReportLines.Take(5));
            Assert.Contains("Wood: 12", ReportLines);
        }

        [Fact]
        public void A_loaded_run_rewrites_its_finished_years_and_completes_the_year_in_progress()
        {
            YearReportOwner report = Report();
            town.ResourcesOwner.IncreaseResource("Wood", 12);
            // Twelve seconds is 480 days, which reaches late April 1002, so the second year is
            // still in progress when the save is taken.
            PassTime(12);
            YearReportOwner.YearReportOwnerSerialized save = TownWorld.SaveAndLoad<YearReportOwner.YearReportOwnerSerialized>(report.Serialize());

            // A fresh report replaces the town's owner and writes to the same file name.
            YearReportOwner loaded = Report();
            loaded.Deserialize(save);
            // The loaded report holds the finished first year and the unfinished second one.
            Assert.Equal(new[] { true, false }, loaded.AllYearsData.Select(year => year.ReportComplete));
            Assert.Contains("Year 1", ReportLines);
            town.ResourcesOwner.IncreaseResource("Wood", 3);
            // Eight more seconds add 320 days, which passes 1 January 1003 and completes the
            // second year with 12 + 3 = 15 Wood.
            PassTime(8);

            Assert.Equal(new[] { true, true }, loaded.AllYearsData.Select(year => year.ReportComplete));
            Assert.Contains("Year 2", ReportLines);
            Assert.Contains("Wood: 15", ReportLines);
        }

        [Fact]
        public void The_csv_export_of_the_report_holds_the_years_figures()
        {
            // The town needs a villager owner for the villagers part. Ann and Bob are added to
            // both the living villagers and the history.
            Folk.Prop(town, "VillagerOwner", ScriptableObject.CreateInstance<Kingdom.Run.Villager.VillagersOwner>());
            foreach (string id in new[] { "Ann", "Bob" })
            {
                town.VillagerOwner.LivingVillagers.Add(Folk.Villager(id));
                town.VillagerOwner.VillagersHistory.Add(town.VillagerOwner.LivingVillagers.Last());
            }
            // The villagers part is passed in and so follows the resources part.
            YearReportOwner report = Report(RunStart.Asset<YearReportVillagersPart>("id", "Villagers", "headerTextId", "Villagers"));
            town.ResourcesOwner.IncreaseResource("Wood", 12);
            // Ten seconds crosses the first new year, writing Year 1 with both parts to the report
            // file.
            PassTime(10);

            // Each CSV part is tied to the report part at the same index.
            YearReportCsvExporter exporter = RunStart.Asset<YearReportCsvExporter>("exportCsvFilesFolderPath", Folder, "yearNbTextId", "NewYear",
                "yearReportOwner", report, "yearReportTextsOwner", report.TextsOwner, "csvTextsOwner", report.TextsOwner, "csvParts", new YearReportCsvPart[]
                {
                    RunStart.Asset<YearReportCsvResourcesPart>("linkedReportPart", report.Parts[0]),
                    RunStart.Asset<YearReportCsvVillagersPart>("linkedReportPart", report.Parts[1], "villagersNbTextId", "VillagersNb"),
                });
            // The editor's export button picks the report file to import; the editor is not here.
            typeof(YearReportCsvExporter).GetMethod("ImportReportAndRetrieveData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(exporter, new object[] { Path.Combine(Folder, "YearReport.txt") });

            string[] csv = File.ReadAllLines(Path.Combine(Folder, "YearReport.csv"));
            // Columns are separated by "|". The first row leaves the label cell empty and gives
            // one header per year.
            Assert.Equal("|Year 1", csv[0]);
            Assert.Contains("Wood|12", csv);
            Assert.Contains("Villagers|2", csv);
        }
    }
}
