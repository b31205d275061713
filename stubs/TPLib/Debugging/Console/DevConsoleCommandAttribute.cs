// Replacement for the studio's TPLib library (TPLib.Debugging.Console.DevConsoleCommandAttribute, DevConsoleCommandOptions): marks what the developer console can run.
using System;

namespace TPLib.Debugging.Console
{
    /// <summary>
    /// How the developer console treats a command. The game spells some options in several ways;
    /// each spelling is the same option.
    /// </summary>
    [Flags]
    public enum DevConsoleCommandOptions
    {
        /// <summary>Refused until cheats are activated (DebugManager.CheatsActivated).</summary>
        CheatActivationRequired = 1 << 0,
        Cheat = CheatActivationRequired,
        CheatProtected = CheatActivationRequired,
        CheatsOnly = CheatActivationRequired,
        MustBeCheatsEnabled = CheatActivationRequired,
        RequireCheats = CheatActivationRequired,
        UnsafeCheat = CheatActivationRequired,

        /// <summary>Refused unless DebugManager.DebugMode is on.</summary>
        DebugModeDependant = 1 << 1,
        Debug = DebugModeDependant,
        DevOnly = DebugModeDependant,

        /// <summary>Not listed by the console's command list.</summary>
        HideInConsole = 1 << 2,
        Hidden = HideInConsole,

        /// <summary>Listed by the console's command list even when also marked hidden.</summary>
        DoNotHideInDevConsole = 1 << 3,
        SearchSuggestion = DoNotHideInDevConsole,

        /// <summary>Parameters left out of the typed line take their default value (null, 0, false...).</summary>
        AcceptEmptyParameter = 1 << 4,
        Optional = AcceptEmptyParameter,

        /// <summary>The typed line is not kept in the console history (this console keeps none).</summary>
        DontSave = 1 << 5,
        DontRepeat = DontSave,

        /// <summary>The console does not report the returned or assigned value.</summary>
        NO_REPORT = 1 << 6,

        /// <summary>Marks commands meant for a running game (a run) or that drive the game's services; the console itself runs them like any other.</summary>
        OnlyInRun = 1 << 7,
        EnableService = 1 << 8,
    }

    /// <summary>
    /// Marks a static or instance method, property or field that the developer console runs under the given id.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class DevConsoleCommandAttribute : Attribute
    {
        public DevConsoleCommandAttribute(string id)
        {
            Id = id;
        }

        public DevConsoleCommandAttribute(string id, DevConsoleCommandOptions options)
        {
            Id = id;
            Options = options;
        }

        public string Id { get; }

        public DevConsoleCommandOptions Options { get; set; }
    }
}
