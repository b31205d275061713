// Replacement for the studio's Framework library (Framework.Owner): the base of the game's owner assets (a template asset copied at runtime, then initialised).
using System;
using Framework.Save;
using TPLib.Log;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// An asset that owns a part of the game's state. At runtime a fresh instance is made with
    /// ScriptableObject.CreateInstance, filled from its template with <see cref="Copy"/>, then set
    /// up with <see cref="Init"/>. Subclasses override both and call the base first.
    /// </summary>
    public abstract class Owner : ScriptableObject
    {
        /// <summary>Takes the name of the template; subclasses copy their own fields.</summary>
        public virtual void Copy(Owner ownerToCopy)
        {
            if (ownerToCopy != null)
                name = ownerToCopy.name;
        }

        /// <summary>
        /// Sets the owner up, from its copied template and, when given, its saved data. Subclasses
        /// build their runtime state after calling the base.
        /// </summary>
        public virtual void Init(ISerializedData serializedData = null)
        {
            Log($"Init {(serializedData == null ? "without" : "with")} saved data.", CLogLevel.Verbose);
        }

        protected virtual void OnDestroy()
        {
        }

        // Logs go to the CLoggerManager with the owner's type name as context. Subclasses may
        // override Log (e.g. to mute it).

        public virtual void Log(object message, CLogLevel logLevel = CLogLevel.Log, bool forcePrintInUnity = false, bool printStackTrace = false)
            => CLoggerManager.Log(message, LogType.Log, logLevel, forcePrintInUnity, LogContext, printStackTrace);

        /// <summary>forceDisplay prints the warning whatever its level.</summary>
        public void LogWarning(object message, CLogLevel logLevel = CLogLevel.Warning, bool forceDisplay = false, bool printStackTrace = false)
            => CLoggerManager.Log(message, LogType.Warning, logLevel, forceDisplay, LogContext, printStackTrace);

        /// <summary>
        /// shouldPause would pause the editor on the error; there is no editor here, so the error
        /// is only logged.
        /// </summary>
        public void LogError(object message, CLogLevel logLevel = CLogLevel.Error, bool forcePrintInUnity = false, bool printStackTrace = false,
            bool shouldPause = false)
            => CLoggerManager.Log(message, LogType.Error, logLevel, forcePrintInUnity, LogContext, printStackTrace);

        public void LogException(Exception exception)
            => CLoggerManager.Log(exception, LogType.Exception, CLogLevel.Error, true, LogContext);

        string LogContext => GetType().Name;
    }
}
