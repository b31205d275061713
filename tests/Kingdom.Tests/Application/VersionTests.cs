/*
 * Checks the application version config's encrypted save and its comparisons. Also checks how the
 * demo manager changes the run's end date depending on the Steam manager's application type.
 */
using System;
using Framework.Steam;
using Kingdom.Application;
using Kingdom.Application.Demo;
using Kingdom.Application.Generic;
using Kingdom.Application.Extension;
using Kingdom.Run.Timing;
using Xunit;

namespace Kingdom.Tests.Application
{
    /// <summary>
    /// The application's version (saved encrypted with the run) and edition: the demo caps the run's
    /// end date, the supporter edition stays unowned.
    /// </summary>
    public class VersionTests : WorldTest
    {
        [Fact]
        public void TheVersionIsSavedEncryptedAndReadBackWithTheSameKey()
        {
            AppWorld.Settings();
            AppWorld.Add<SteamManager>();
            AppWorld.Add<ExtensionManager>("forceHasSupporterEditionInEditor", true);
            ApplicationVersionConfig version = AppWorld.Version(1, 4, 2, 7);

            // The serialized major version is not stored as the plain number, yet a config built
            // with zeros reads all four parts back after deserializing.
            var saved = (ApplicationVersionConfig.ApplicationVersionSerialized)version.Serialize();
            ApplicationVersionConfig read = AppWorld.Version(0, 0, 0, 0);
            read.Deserialize(saved);

            Assert.NotEqual(4, saved.MajorVersion);
            Assert.Equal("v1.4.2.7", read.GetApplicationNumber());
            Assert.Equal("v1.4.2.7", read.GetApplicationVersion());
            Assert.False(read.IsInferior(version) || version.IsInferior(read));
            Assert.True(AppWorld.Version(1, 3, 9, 9).IsInferior(version));
        }

        [Theory]
        [InlineData(ApplicationType.Demo, true)]
        [InlineData(ApplicationType.Release, false)]
        public void TheDemosEndDateOverridesTheRunsWhenLoaded(ApplicationType type, bool capped)
        {
            // Steam is turned off, and the application type given here decides whether the demo is
            // enabled.
            AppWorld.Add<SteamManager>("applicationType", type, "enableSteam", false);
            AppWorld.Settings(null, "applicationVersionConfig", AppWorld.Version(1, 0, 0, 0));
            TimeManager time = AppWorld.Add<TimeManager>();
            DateTime runEnd = new DateTime(1300, 1, 1), demoEnd = new DateTime(1250, 1, 1);
            time.EndDate = runEnd;
            DemoManager demo = AppWorld.Add<DemoManager>();

            // A demo end date, marked as initialised, that comes before the run's own end date.
            demo.Deserialize(new DemoManager.DemoManagerSerialized { DemoEndDate = demoEnd, DemoEndDateInitialized = true });

            Assert.Equal(capped, demo.DemoEnabled);
            // A demo replaces 1300 with the saved 1250, while a release build keeps the run's end
            // date.
            Assert.Equal(capped ? demoEnd : runEnd, time.EndDate);
        }
    }
}
