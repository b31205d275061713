// Replacement for the studio's TPLib library (TPLib.Log.TPDebug): plain static logging calls, written to the console.
namespace TPLib.Log
{
    public static class TPDebug
    {
        public static void Log(object message, UnityEngine.Object context = null) => UnityEngine.Debug.Log(message, context);

        public static void LogWarning(object message, UnityEngine.Object context = null) => UnityEngine.Debug.LogWarning(message, context);
    }
}
