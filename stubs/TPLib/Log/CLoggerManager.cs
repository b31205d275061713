// Replacement for the studio's TPLib library (TPLib.Log.CLoggerManager): the log sink, written to the console through UnityEngine.Debug.
using System;
using UnityEngine;

namespace TPLib.Log
{
    /// <summary>
    /// Every log of the game ends here. A line of type Log is printed when its level reaches
    /// MinimumLevel (or when forced); warnings and errors are always printed.
    /// </summary>
    public static class CLoggerManager
    {
        /// <summary>Lines of type Log under this level are dropped unless forced.</summary>
        public static CLogLevel MinimumLevel { get; set; } = CLogLevel.Log;

        /// <summary>Opens the logging session of the application.</summary>
        public static void Start(string sessionName)
        {
            Debug.Log($"[{sessionName}] Log session started at {DateTime.Now:yyyy-MM-dd HH:mm:ss}.");
        }

        public static void Log(object message, LogType logType = LogType.Log, CLogLevel logLevel = CLogLevel.Log, bool forcePrintInUnity = false,
            string context = null, bool printStackTrace = false)
        {
            if (logType == LogType.Log && logLevel < MinimumLevel && !forcePrintInUnity)
                return;

            string line = (string.IsNullOrEmpty(context) ? string.Empty : $"[{context}] ") + message;
            if (printStackTrace)
                line += Environment.NewLine + Environment.StackTrace;

            switch (logType)
            {
                case LogType.Warning:
                    Debug.LogWarning(line);
                    break;
                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception:
                    Debug.LogError(line);
                    break;
                default:
                    Debug.Log(line);
                    break;
            }
        }
    }
}
