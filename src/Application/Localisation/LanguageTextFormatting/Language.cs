/*
 * Holds one language's key along with its configuration and text-formatting rules, which Init
 * loads from the files named in Constants under that key; the Initialized flag makes Init run the
 * loads only once.
 */
namespace Kingdom.Application.Localisation.LanguageTextFormatting
{
    public class Language
    {
        public class Constants
        {
            public const string ConfigurationFileName = "config.txt";
            public const string TextFormattingRulesFileName = "rules.txt";
        }

        public LanguageConfiguration Configuration { get; protected set; }
        public bool Initialized { get; protected set; }
        public string Key { get; protected set; }
        public LanguageRules TextRules { get; protected set; }

        public Language(string languageKey)
        {
            Key = languageKey;
        }

        /// <summary>
        /// Configuration and TextRules stay null until this has been called.
        /// </summary>
        public void Init()
        {
            if (!Initialized)
            {
                Configuration = new LanguageConfiguration();
                Configuration.Init(Key);

                TextRules = new LanguageRules();
                TextRules.Init(Key);

                Initialized = true;
            }
        }
    }
}
