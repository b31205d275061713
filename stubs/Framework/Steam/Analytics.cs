// Replacement for the studio's Framework library (Framework.Steam.Analytics): plain stand-in of the analytics service; events are sent nowhere.
using TPLib.Log;

namespace Framework.Steam
{
    /// <summary>There is no analytics backend: events are only written to the log.</summary>
    public static class Analytics
    {
        public static void SendGameStartEvent()
        {
            CLoggerManager.Log("Game start event (analytics are not sent anywhere).", UnityEngine.LogType.Log, CLogLevel.Verbose, context: nameof(Analytics));
        }
    }
}
