/*
 * Wraps Unity's Screen and QualitySettings in static helpers used by the options screens and the
 * developer console. Resolutions are read into a shared static list with duplicate sizes removed,
 * and the index-based helpers refer to positions in that list. Because the list stays empty until
 * GetAvailableResolutions or GetAvailableResolutionsString fills it, ChangeResolution(int) and
 * GetCurrentResolutionIndex need one of those called first. Display modes are exchanged as indices
 * 0 to 2, and the frame rate cap used when VSync is off comes from the serialized field of the
 * OptionSettings asset reached through the SettingsLinker singleton.
 */
using Kingdom.Application.Generic;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using TPLib;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Application.Option
{
    [CreateAssetMenu(fileName = "Option Settings", menuName = "Kingdom/Option/Option Settings")]
    public class OptionSettings : SerializedScriptableObject
    {
        #region Converter Classes
        /// <summary>
        /// Feeds the console's resolution argument with "WIDTHxHEIGHT" strings, the exact form
        /// DbgChangeResolution splits on 'x'; each query refills the shared list first.
        /// </summary>
        public class StringToResolutionIdConverter : StringToStringCollectionEntryConverter
        {
            protected override List<string> Entries
            {
                get
                {
                    GetAvailableResolutions();
                    return AvailableResolutions.Select(resolution => string.Format("{0}x{1}", resolution.x, resolution.y)).ToList();
                }
            }
        }
        #endregion
        #region Variables
        // Start variables serialized
        [SerializeField] int targetFrameRate = 60;
        // End variables serialized
        #endregion

        #region Properties
        public static List<Vector2Int> AvailableResolutions { get; } = new List<Vector2Int>();
        public static int CurrentScreenHeight => UnityEngine.Screen.height;
        public static int CurrentScreenWidth => UnityEngine.Screen.width;
        /// <summary>
        /// Returns 60 when no SettingsLinker singleton exists; otherwise reads targetFrameRate from
        /// the OptionSettings asset the linker holds, not from any other instance.
        /// </summary>
        public static int TargetFrameRate
        {
            get
            {
                if(!TPSingleton<SettingsLinker>.Exist())
                {
                    return 60;
                }

                return TPSingleton<SettingsLinker>.Instance.OptionSettings.targetFrameRate;
            }
        }
        #endregion

        #region Resolution Methods
        /// <summary>
        /// The index refers to the list as last filled, matching the order of
        /// GetAvailableResolutionsString; an index at or past Count leaves the resolution
        /// unchanged.
        /// </summary>
        public static void ChangeResolution(int newResolutionIndex)
        {
            if(AvailableResolutions == null
                || newResolutionIndex >= AvailableResolutions.Count)
            {
                return;
            }

            ChangeResolution(AvailableResolutions[newResolutionIndex].x, AvailableResolutions[newResolutionIndex].y);
        }

        public static void ChangeResolution(int width, int height)
        {
            // Passes the current fullScreenMode so a resolution change never changes the display
            // mode.
            UnityEngine.Screen.SetResolution(width, height, UnityEngine.Screen.fullScreenMode);
        }

        public static void ChangeDisplayMode(int newModeIndex)
        {
            FullScreenMode newFullScreenMode;

            // Maps 0 to borderless full screen, 1 to windowed and 2 to exclusive full screen; any
            // other index falls back to borderless full screen, mirroring
            // GetCurrentDisplayModeIndex.
            switch (newModeIndex)
            {
                case 0:
                    newFullScreenMode = FullScreenMode.FullScreenWindow;
                    break;
                case 1:
                    newFullScreenMode = FullScreenMode.Windowed;
                    break;
                case 2:
                    newFullScreenMode = FullScreenMode.ExclusiveFullScreen;
                    break;
                default:
                    newFullScreenMode = FullScreenMode.FullScreenWindow;
                    break;
            }

            UnityEngine.Screen.fullScreenMode = newFullScreenMode;
        }

        public static void ChangeVSync(bool enableVSync)
        {
            // A vSyncCount of 1 syncs every frame to the display; while it is above 0 Unity
            // ignores Application.targetFrameRate, so the cap is written only when VSync is turned
            // off.
            QualitySettings.vSyncCount = enableVSync ? 1 : 0;

            if(!enableVSync)
            {
                UnityEngine.Application.targetFrameRate = TargetFrameRate;
            }
        }

        public static int GetCurrentResolutionIndex()
        {
            if (AvailableResolutions == null)
            {
                return -1;
            }

            // Both width and height must match exactly; -1 is returned when nothing matches,
            // including when the list was never filled.
            for(int i = 0; i < AvailableResolutions.Count; i++)
            {
                if (CurrentScreenWidth == AvailableResolutions[i].x)
                {
                    if(CurrentScreenHeight == AvailableResolutions[i].y)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        public static void GetAvailableResolutions()
        {
            // Screen.resolutions can list one size several times at different refresh rates;
            // keeping only the first occurrence turns, for example, 1920x1080 at 60 Hz and at 144
            // Hz into a single entry while preserving the platform's order.
            AvailableResolutions.Clear();
            var resolutions = UnityEngine.Screen.resolutions;
            foreach (var resolution in resolutions)
            {
                var newVect = new Vector2Int(resolution.width, resolution.height);
                if (!AvailableResolutions.Contains(newVect))
                {
                    AvailableResolutions.Add(newVect);
                }
            }
        }

        public static List<string> GetAvailableResolutionsString()
        {
            GetAvailableResolutions();
            // Uses a spaced "W x H" label for display, unlike the converter's "WxH" format, so
            // these strings are not meant for DbgChangeResolution.
            return AvailableResolutions.Select(resolution => $"{resolution.x} x {resolution.y}").ToList();
        }

        public static int GetCurrentDisplayModeIndex()
        {
            // Any mode other than exclusive full screen or windowed, such as a maximized window,
            // reports index 0.
            return UnityEngine.Screen.fullScreenMode switch
            {
                FullScreenMode.ExclusiveFullScreen => 2,
                FullScreenMode.Windowed => 1,
                _ => 0
            };
        }

        public static bool GetCurrentVSyncEnable()
        {
            return QualitySettings.vSyncCount > 0;
        }

        /// <summary>
        /// Sets a FullScreenMode directly, bypassing the index mapping; only the console command
        /// calls it.
        /// </summary>
        private static void ChangeDisplayMode(FullScreenMode newMode)
        {
            UnityEngine.Screen.fullScreenMode = newMode;
        }

        [DevConsoleCommand("OptionChangeResolution")]
        public static void DbgChangeResolution([StringConverter(typeof(StringToResolutionIdConverter))] string resolution)
        {
            // "1280x720" gives width 1280 and height 720; input with fewer than two parts returns
            // without change, and parts past the second are ignored.
            var resolutionTab = resolution.Split('x');

            if (resolutionTab.Length < 2)
            {
                return;
            }

            var width = int.Parse(resolutionTab[0]);
            var height = int.Parse(resolutionTab[1]);

            ChangeResolution(width, height);
        }

        [DevConsoleCommand("OptionChangeDisplayMode")]
        public static void DbgChangeDisplayMode(FullScreenMode fullScreenMode)
        {
            ChangeDisplayMode(fullScreenMode);
        }

        [DevConsoleCommand("OptionChangeVSync")]
        public static void DbgChangeVSync(bool isVSyncEnabled)
        {
            ChangeVSync(isVSyncEnabled);
        }
        #endregion
    }
}
