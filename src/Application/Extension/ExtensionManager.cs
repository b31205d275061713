/*
 * Reports whether the supporter edition is owned by asking Steam whether a fixed DLC id is
 * installed. The editor override flag is only exposed here for other code to read.
 */
using UnityEngine;
using TPLib.Debugging;
using Framework;
using Framework.Steam;
using TPLib;
using TPLib.Debugging.Console;
using TPLib.Log;
using Kingdom.Run.Villager;
using Kingdom.Run.Timing;
using Kingdom.Run.Resource;

namespace Kingdom.Application.Extension
{
    public class ExtensionManager : Manager<ExtensionManager>
    {
        [SerializeField] private bool forceHasSupporterEditionInEditor = default;
        public bool ForceHasSupporterEditionInEditor => forceHasSupporterEditionInEditor;

        public static bool HasSupporterEdition()
        {
            // Without Steam enabled and initialized, this returns false instead of querying
            // Steamworks.
            if (!SteamManager.Instance.IsSteamEnabled || !SteamManager.IsInitialized)
                return false;

            return Steamworks.SteamApps.BIsDlcInstalled(new Steamworks.AppId_t(2470590));
        }
    }
}
