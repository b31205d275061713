// Replacement for the studio's TPLib library (TPLib.TPGameVersion): the version label of the game, given by the game.
using System;
using UnityEngine;

namespace TPLib
{
    public class TPGameVersion : MonoBehaviour
    {
        /// <summary>Set by the game; gives the version label. Until then the application's version is used.</summary>
        public static Func<string> __GetGameVersion = () => Application.version;

        public string GameVersion => __GetGameVersion?.Invoke() ?? Application.version;
    }
}
