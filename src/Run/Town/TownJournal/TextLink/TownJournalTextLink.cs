/*
 * Base class for journal text links. Each asset has an action id and reacts to TriggerAction with
 * the parameter taken from a clicked link. The static helpers build rich-text link tags whose id
 * reads "actionId.param", which is the shape ScriptableObjectsJournalTextLinkItems splits on the
 * dot.
 */
namespace Kingdom.Run.Town.TownJournal.TextLink
{
    using Application.Generic.ScriptableData;

    using Sirenix.OdinInspector;

    using UnityEngine;

    public abstract class TownJournalTextLink : SerializedScriptableObject, IIdentifiableScriptableObject
    {
        [SerializeField] private string actionId;

        public string ActionId => actionId;

        /// <summary>
        /// Registration and lookup identify a link by its action id.
        /// </summary>
        public string IdentifierId => ActionId;

        public bool IdentifierIdVisible => false;

        public static string GetTextLinkFormat(string actionId)
        {
            // Placeholders: {0} colour hex, {1} link parameter, {2} visible text, filled in by
            // Format.
            return "<style=JournalLink><#{0}><link=" + actionId + ".{1}>{2}</link></color></style>";
        }

        public static string GetPlainStyleTextLinkFormat(string actionId)
        {
            // Same placeholders as GetTextLinkFormat, but underlined instead of using the
            // JournalLink style.
            return "<u><#{0}><link=" + actionId + ".{1}>{2}</link></color></u>";
        }

        public static string Format(string linkToFormat, string colorHex, string linkParam, string linkContent)
        {
            return string.Format(linkToFormat, colorHex, linkParam, linkContent);
        }
        
        public abstract void TriggerAction(string actionParameter);
    }
}
