// Replacement for the studio's TPLib library (TPLib.Log.CLogLevel): how important a log line is.
namespace TPLib.Log
{
    /// <summary>
    /// Importance of a log line, from the least to the most important. The game spells the levels
    /// in several ways; each spelling is the same level.
    /// </summary>
    public enum CLogLevel
    {
        Verbose = 0,
        VERBOSE = Verbose,
        Debug = 1,
        DEBUG = Debug,
        Low = 2,
        LOW = Low,
        One = Low,
        Log = 3,
        LOG = Log,
        Info = Log,
        INFO = Log,
        Medium = 4,
        Recap = 5,
        Important = 6,
        IMPORTANT = Important,
        Warning = 7,
        WARNING = Warning,
        Error = 8,
        ERROR = Error,
        Critical = 9,
        CRITICAL = Critical,
        ALWAYS = 10,
        ALWAYS_VISIBLE = ALWAYS,
    }
}
