// Stand-in for Steamworks.NET (Steamworks): the Steam platform service is absent here; SteamAPI.Init answers false unless a test runs a Steam client, and no DLC is ever installed.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public struct AppId_t
    {
        public AppId_t(uint value) { }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;

        public override string ToString() => m_SteamID.ToString();
    }

    public static class SteamAPI
    {
        /// <summary>Whether a Steam client runs beside the game: never for the program; a test standing one in sets it, and clears it after.</summary>
        public static bool IsClientRunning { get; set; }

        /// <summary>Starts the Steam client API: it starts only when a Steam client runs.</summary>
        public static bool Init() => IsClientRunning;

        /// <summary>The Steam user and its client's settings are not stood in, even with a Steam client running.</summary>
        internal static void TestIfAvailable()
        {
            throw new InvalidOperationException(IsClientRunning ? "The Steam user is not stood in." : "Steamworks is not initialized.");
        }
    }

    public static class SteamApps
    {
        /// <summary>Whether the DLC is owned and installed: never, without Steam.</summary>
        public static bool BIsDlcInstalled(AppId_t appID) => false;
    }

    public static class SteamUserStats
    {
        /// <summary>
        /// The progress limits (min, max) that the game's Steamworks settings give its achievements, by
        /// achievement API name (the SteamId); the test that runs a Steam client defines them, and clears them after.
        /// </summary>
        public static readonly Dictionary<string, (int min, int max)> AchievementProgressLimits = new Dictionary<string, (int min, int max)>();

        /// <summary>The progress limits of the achievement; false (and 0, 0) when its settings give none.</summary>
        public static bool GetAchievementProgressLimits(string name, out int minProgress, out int maxProgress)
        {
            bool defined = AchievementProgressLimits.TryGetValue(name, out (int min, int max) limits);
            (minProgress, maxProgress) = limits;
            return defined;
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            SteamAPI.TestIfAvailable();
            return default;
        }
    }

    public static class SteamUtils
    {
        public static string GetSteamUILanguage()
        {
            SteamAPI.TestIfAvailable();
            return null;
        }
    }
}
