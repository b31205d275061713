using Framework;
using System;
using TPLib.Debugging.Console;
using UnityEngine.Events;

namespace Kingdom.Run.Villager.Profiling {
    /// <summary>
    /// Main class for profilings.
    /// </summary>
    [Serializable]
    public abstract class Profiling : ICanProfile {
        /// <summary>
        /// Log some information about the profiling characteristic during checks.
        /// </summary>
        /// <remarks>
        /// Like "Villager1 failed to have the characteristic because it's not married enough" or "Villager2 result was 66 but should be strictly less than 65").
        /// </remarks>
        [DevConsoleCommand("ProfilingLog")]
        public static bool IsLogEnabled {
            get;
            set;
        }

        public abstract string ShortDescription {
            get;
        }

        /// <summary>
        /// Key becomes "Profiling_ShortDesc_" plus the concrete type name, e.g.
        /// "Profiling_ShortDesc_SexProfiling"; subclasses append a flag value to it.
        /// </summary>
        protected virtual string LocaKeyPrefix => "Profiling_ShortDesc_" + this.GetType().Name;

        /// <summary>
        /// Joins each rule's short description with the separator, e.g. three rules give "A + B +
        /// C". A null or empty array yields the localized empty-profile text instead.
        /// </summary>
        public static string GetLocalizedShortDesc(Profiling[] profilings) {
            string shortDesc = string.Empty;
            if (profilings == null || profilings.Length == 0) {
                shortDesc = TPLib.Localization.Localizer.Get("Profiling_ShortDesc_EmptyProfile");
            } else {
                for (int i = 0; i < profilings.Length; i++) {
                    if (i > 0) {
                        shortDesc += Constants.ShortDescSeparator;
                    }

                    // A null entry in the array throws here.
                    shortDesc += profilings[i].ShortDescription;
                }
            }

            return shortDesc;
        }

        public abstract bool HasCharacteristic(Villager villager);

        /// <summary>
        /// Defaults to no tooltip text; only rules that override this add a line to event tooltips.
        /// </summary>
        public virtual string GetLocalizedTextForEventTooltip(Villager villager) {
            return string.Empty;
        }

        public static class Constants {
            /// <summary>
            /// To show different characteristics when there is more than one.
            /// </summary>
            public const string ShortDescSeparator = " + ";
        }
    }
}
