// Replacement for the studio's Framework library (Framework.Steam.SteamUtils): Steam helpers; without the Steam overlay, links open in the system browser.
namespace Framework.Steam
{
    public static class SteamUtils
    {
        /// <summary>Opens the page in the Steam overlay when Steam runs, otherwise in the browser.</summary>
        public static void OpenUrlUsingSteamOverlay(string url)
        {
            UnityEngine.Application.OpenURL(url);
        }
    }
}
