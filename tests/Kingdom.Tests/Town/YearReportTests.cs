using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Town.YearReport;
using Kingdom.Run.Town.YearReport.Part;
using UnityEngine;
using Xunit;

namespace Kingdom.Tests.Town
{
    /// <summary>
    /// The year report: at each new year the town's figures are written to the report log and
    /// kept for the save.
    /// </summary>
    public class YearReportTests : WorldTest
    {
        private readonly string folder = "TownTests" + Guid.NewGuid().ToString("N");
        private readonly TimeManager time;
        private readonly TownManager town;

        public YearReportTests()
        {
            time = TownWorld.Time(3, TownWorld.FortyDays);
            town = TownWorld.Town(TownWorld.Resource("Wood"));
        }

        public override void Dispose()
        {
            base.Dispose();
            string directory = Path.Combine(UnityEngine.Application.persistentDataPath, folder);
            if (Directory.Exists(directory))
                Directory.Delete(directory, true);
        }

        private string[] ReportLines => File.ReadAllLines(Path.Combine(UnityEngine.Application.persistentDataPath, folder, "YearReport.txt"));

        private YearReportOwner Report()
        {
            YearReportTextsOwner texts = World.Set(ScriptableObject.CreateInstance<YearReportTextsOwner>(), "textsDictionary", new Dictionary<string, string>
            {
                ["NewGame"] = "New game", ["NewYear"] = "Year {0}", ["Resources"] = "Resources:", ["Amount"] = "{0}: {1}"
            });
            YearReportResourcesPart resources = World.Set(ScriptableObject.CreateInstance<YearReportResourcesPart>(), "id", "Resources");
            World.Set(resources, "headerTextId", "Resources");
            World.Set(resources, "resourceAmountTextId", "Amount");
            YearReportFileWriter writer = World.Set(ScriptableObject.CreateInstance<YearReportFileWriter>(), "folderName", folder);
            World.Set(writer, "fileNameWithoutExtension", "YearReport");

            YearReportOwner template = ScriptableObject.CreateInstance<YearReportOwner>();
            World.Set(template, "newGameTextId", "NewGame");
            World.Set(template, "newYearTextId", "NewYear");
            World.Set(template, "partsReferences", new YearReportPart[] { resources });
            World.Set(template, "textsOwner", texts);
            World.Set(template, "fileWriter", writer);

            YearReportOwner report = ScriptableObject.CreateInstance<YearReportOwner>();
            report.Copy(template);
            World.Set(town, "<YearReportOwner>k__BackingField", report);
            report.Init();
            return report;
        }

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

            Assert.Equal(1002, time.CurrentDate.Year);
            YearReportAllPartsData year = Assert.Single(report.AllYearsData);
            Assert.True(year.ReportComplete);
            YearReportResourcesPartData resources = (YearReportResourcesPartData)year.GetPartDataFromId("Resources");
            Assert.Equal(12, Assert.Single(resources.ResourcesAmounts).Amount);
            Assert.Equal(new[] { "New game", "", "Year 1", "", "Resources:" }, ReportLines.Take(5));
            Assert.Contains("Wood: 12", ReportLines);
        }

        [Fact]
        public void A_loaded_run_rewrites_its_finished_years_and_completes_the_year_in_progress()
        {
            YearReportOwner report = Report();
            town.ResourcesOwner.IncreaseResource("Wood", 12);
            PassTime(12);
            YearReportOwner.YearReportOwnerSerialized save = TownWorld.SaveAndLoad<YearReportOwner.YearReportOwnerSerialized>(report.Serialize());

            YearReportOwner loaded = Report();
            loaded.Deserialize(save);
            Assert.Equal(new[] { true, false }, loaded.AllYearsData.Select(year => year.ReportComplete));
            Assert.Contains("Year 1", ReportLines);
            town.ResourcesOwner.IncreaseResource("Wood", 3);
            PassTime(8);

            Assert.Equal(new[] { true, true }, loaded.AllYearsData.Select(year => year.ReportComplete));
            Assert.Contains("Year 2", ReportLines);
            Assert.Contains("Wood: 15", ReportLines);
        }
    }
}
