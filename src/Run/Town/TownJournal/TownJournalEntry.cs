/*
 * Abstract base for town journal entries. Each subclass is a ScriptableObject template that
 * carries an id, a text key, a category filter and an importance filter, and gets a date at
 * runtime. Subclasses provide their localized body text, a way to create a new instance, and
 * listener hooks. The owner clones a template by calling CreateInstance, then Copy, then
 * AddListener. The displayed text is a localized category and importance prefix, a space, and then
 * the subclass's content.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Resource;
using System;
using System.Text;
using TPLib;
using TPLib.Localization;

namespace Kingdom.Run.Town.TownJournal
{
    public abstract class TownJournalEntry : Sirenix.OdinInspector.SerializedScriptableObject
    {
        [UnityEngine.SerializeField]
        private string id;

        [UnityEngine.SerializeField]
        private string textKey;

        [UnityEngine.SerializeField]
        private TownJournalFilter category;

        [UnityEngine.SerializeField]
        private TownJournalFilter importance;

        public string Id => id;

        public string TextKey => textKey;

        public TownJournalFilter Category => category;

        public DateTime DateTime { get; protected set; }

        /// <summary>
        /// Virtual so a subclass can choose its importance at runtime instead of using the
        /// inspector value; the colour and sprite text below both read this property.
        /// </summary>
        public virtual TownJournalFilter Importance => importance;

        public virtual string CategorySpriteText => Category.Id;

        /// <summary>
        /// Looks the colour up in the HUD's importance dictionary, keyed by Importance.Id, through
        /// the UILinker singleton, so it needs a non-null Importance and a live UILinker.
        /// </summary>
        public virtual string ImportanceColorHex => TPSingleton<UILinker>.Instance.TownJournalHUD.ImportanceColorDictionary.GetColorHexCodeById(Importance.Id);

        public virtual string ImportanceSpriteText => Importance.Id;

        /// <summary>
        /// Only entries that return true here are also indexed by date in
        /// TownJournalOwner.DicoEntriesByDateTime; every other entry is kept only in the owner's
        /// Entries list.
        /// </summary>
        public virtual bool IsStackable => false;

        public string TextLinkNotColoredColor => TPSingleton<UILinker>.Instance.TownJournalHUD.TextLinkNotColoredColor._HexCode;

        public virtual string TextKeyLabel => "Text Key";

        /// <summary>
        /// Called on a new instance right after CreateInstance so that it takes the template's
        /// data. The category and importance filters are reference assignments, so the clone and
        /// the template point to the same filter assets. The Unity object name is copied too.
        /// </summary>
        public virtual void Copy(TownJournalEntry entry)
        {
            id = entry.id;
            textKey = entry.textKey;
            category = entry.category;
            importance = entry.importance;
            DateTime = entry.DateTime;
            name = entry.name;
        }

        public virtual string GetTextContent()
        {
            string content = $"{GetCategoryAndImportanceText()} {GetLocalizedTextContent()}";

            return content;
        }

        public virtual string GetFormattedDateTime()
        {
            // The month name comes from a localization key built from the month number 1–12; for
            // example, month 3 uses "Time_Month_3".
            var month = Localizer.Get("Time_Month_" + DateTime.Month);
            // "dd" and "yy" pad to two digits; for example, day 5 of year 7 gives "05" and "07".
            var day = DateTime.ToString("dd");
            var year = DateTime.ToString("yy");

            return Localizer.Format("Time_YearHUD", month, day, year);
        }

        public virtual void SetDateTime(DateTime time)
        {
            DateTime = time;
        }

        protected abstract string GetLocalizedTextContent();

        protected virtual string GetCategoryAndImportanceText()
        {
            return Localizer.Format("TownJournal_Entry_CategoryAndImportance", CategorySpriteText, ImportanceSpriteText);
        }

        /// <summary>
        /// Formats each resource through resourceTextKey with its amount, negated when
        /// addNegativeSign is set, and its resource id, then joins the results with ", ". For
        /// example, amounts 3 and 2 with addNegativeSign give "-3 …, -2 …". An empty array returns
        /// an empty string.
        /// </summary>
        protected virtual string GetResourcesTextContent(string resourceTextKey, ResourceAmount[] resources, bool addNegativeSign)
        {
            StringBuilder resourceText = new();

            if (resources.Length > 0)
            {
                string concat = ", ";
                for (int i = 0; i < resources.Length; i++)
                {
                    string textKey = addNegativeSign ? Localizer.Format(resourceTextKey, -resources[i].Amount, resources[i].Resource.Id) : Localizer.Format(resourceTextKey, resources[i].Amount, resources[i].Resource.Id);
                    resourceText.Append($"{textKey}{concat}");
                }
                // Every item, the last one included, was followed by ", ", so the final separator
                // is cut off here.
                resourceText.Remove(resourceText.Length - concat.Length, concat.Length);
            }

            return resourceText.ToString();
        }

        /// <summary>
        /// Subscribes the entry to whatever game events it reports on; the owner calls this on each
        /// template clone it builds.
        /// </summary>
        public abstract void AddListener();

        /// <summary>
        /// Returns a new, empty instance of the concrete subclass; the owner then fills it with
        /// Copy.
        /// </summary>
        public abstract TownJournalEntry CreateInstance();

        /// <summary>
        /// Undoes AddListener; the owner calls this before it destroys the template clones.
        /// </summary>
        public abstract void RemoveListener();
    }
}
