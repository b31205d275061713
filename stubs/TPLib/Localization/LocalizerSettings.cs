// Replacement for the studio's TPLib library (TPLib.Localization.LocalizerSettings, LocalizationUtils): the Localizer's backup language, and the language ids.
using System.Collections.Generic;

namespace TPLib.Localization
{
    /// <summary>
    /// The language whose text the Localizer takes for a key the current language lacks: BackupLanguage, or
    /// CustomBackupLanguage when ForceCustomBackupLanguage is set and it is not empty.
    /// </summary>
    public class LocalizerSettings
    {
        public static LocalizerSettings Instance { get; } = new LocalizerSettings();

        public string BackupLanguage { get; set; } = "English";

        public string CustomBackupLanguage { get; set; } = string.Empty;

        public bool ForceCustomBackupLanguage { get; set; }

        public string EffectiveBackupLanguage
            => ForceCustomBackupLanguage && !string.IsNullOrEmpty(CustomBackupLanguage) ? CustomBackupLanguage : BackupLanguage;
    }

    public static class LocalizationUtils
    {
        /// <summary>The languages of the translation table.</summary>
        public static IEnumerable<string> GetLanguageIds() => Localizer.knownLanguages;
    }
}
