// Replacement for the studio's Framework library (Framework.Steam.SteamManager): plain stand-in of the Steam platform service; without a Steam client, Steam does not initialise.
using UnityEngine;

namespace Framework.Steam
{
    /// <summary>
    /// Stand-in of the component that starts the Steam client. The program has no Steam client:
    /// Steamworks' SteamAPI.Init fails, so <see cref="IsInitialized"/> and
    /// <see cref="IsSteamEnabled"/> stay false and everything that needs Steam (achievements,
    /// DLC checks, the Steam save folder, analytics) is skipped by its callers. Steam stops
    /// with the valid manager.
    /// </summary>
    public class SteamManager : Manager<SteamManager>
    {
        [SerializeField] private bool enableSteam = true;
        [SerializeField] private ApplicationType applicationType = ApplicationType.Release;

        /// <summary>True once the Steam API has started (never, without a Steam client).</summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>Steam is in use only when it is wanted and has started.</summary>
        public bool IsSteamEnabled => enableSteam && IsInitialized;

        public ApplicationType ApplicationType => applicationType;

        protected override void Awake()
        {
            base.Awake();
            if (!_IsValid)
                return;

            if (!enableSteam)
                return;
            IsInitialized = Steamworks.SteamAPI.Init();
            if (!IsInitialized)
                LogWarning("Steam could not be initialised: running without Steam.");
        }

        protected override void OnDestroy()
        {
            if (_IsValid)
                IsInitialized = false;
            base.OnDestroy();
        }
    }
}
