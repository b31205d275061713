// Stand-in for Steamworks.NET (Steamworks): the Steam platform service is absent here; SteamAPI.Init answers false, and no DLC is ever installed.
using System;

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
        /// <summary>Starts the Steam client API: there is no Steam client, so it never starts.</summary>
        public static bool Init() => false;

        internal static void TestIfAvailable()
        {
            throw new InvalidOperationException("Steamworks is not initialized.");
        }
    }

    public static class SteamApps
    {
        /// <summary>Whether the DLC is owned and installed: never, without Steam.</summary>
        public static bool BIsDlcInstalled(AppId_t appID) => false;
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
