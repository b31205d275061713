// Replacement for the studio's Framework library (Framework.Manager<T>): the base of the game's managers, one valid instance per type, with logging.
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// A singleton manager. The first instance to wake is the valid one (<see cref="_IsValid"/>);
    /// a later duplicate is destroyed by <see cref="TPSingleton{T}"/> and stays invalid, so the
    /// overrides of Awake return early on it. The valid one outlives scene loads, as the scene
    /// loader's callbacks and the managers' re-initialisation on a new run expect. Logs go to the CLoggerManager with the manager's
    /// type name as context.
    /// </summary>
    public abstract class Manager<T> : TPSingleton<T> where T : Manager<T>
    {
        /// <summary>Inspector switch asking the manager for its optional, detailed logs.</summary>
        [SerializeField] private bool verbose;

        /// <summary>True on the instance that became the singleton of its type.</summary>
        protected bool _IsValid => ReferenceEquals(Instance, this);

        public bool Verbose => verbose;

        protected override void Awake()
        {
            base.Awake();
            if (_IsValid)
                DontDestroyOnLoad(gameObject);
        }

        // Logs go to the CLoggerManager with the manager's type name as context. pushOnScreen and
        // appendToWarningLogger print the line whatever its level (the console is the screen and the
        // warning log here); pushInCrashlytics would also report it to the crash reporting service,
        // which this build does not have.

        public void Log(object message, CLogLevel logLevel = CLogLevel.Log, bool forcePrintInUnity = false, bool printStackTrace = false,
            bool pushOnScreen = false, bool pushInCrashlytics = false)
            => CLoggerManager.Log(message, LogType.Log, logLevel, forcePrintInUnity || pushOnScreen, typeof(T).Name, printStackTrace);

        /// <summary>The same as the other Log, for the callers that name the level "level".</summary>
        public void Log(string message, CLogLevel level, bool forcePrintInUnity = false, bool printStackTrace = false)
            => CLoggerManager.Log(message, LogType.Log, level, forcePrintInUnity, typeof(T).Name, printStackTrace);

        public void LogWarning(object message, CLogLevel logLevel = CLogLevel.Warning, bool forcePrintInUnity = false, bool printStackTrace = false,
            bool appendToWarningLogger = false, bool pushOnScreen = false, bool pushInCrashlytics = false)
            => CLoggerManager.Log(message, LogType.Warning, logLevel, forcePrintInUnity || appendToWarningLogger || pushOnScreen, typeof(T).Name, printStackTrace);

        public void LogError(object message, CLogLevel logLevel = CLogLevel.Error, bool forcePrintInUnity = false, bool printStackTrace = false,
            bool pushOnScreen = false, bool pushInCrashlytics = false)
            => CLoggerManager.Log(message, LogType.Error, logLevel, forcePrintInUnity || pushOnScreen, typeof(T).Name, printStackTrace);
    }
}
