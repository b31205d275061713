/*
 * Routes a clicked journal link to the matching text link asset. A link's full id has the form
 * "id.param". The part before the dot selects a registered TownJournalTextLink through GetItem,
 * and the part after the dot is passed to that link's TriggerAction. Ids without a dot, ids with
 * more than one dot, and unknown link ids are reported as warnings on the given owner.
 */
namespace Kingdom.Run.Town.TownJournal.TextLink
{
    using Framework;
    
    using Kingdom.Application.Generic.ScriptableData;

    using TPLib.Log;

    using UnityEngine;

    [CreateAssetMenu(fileName = "Journal Text Link Items", menuName = "Kingdom/Town Journal/Text Link/New Text Link Items", order = 0)]
    public class ScriptableObjectsJournalTextLinkItems : ScriptableObjectsItems<TownJournalTextLink>
    {
        public void TryToTriggerLinkAction(string linkFullId, Owner logOwner)
        {
            //full id => 'id.param'
            if (linkFullId.Contains("."))
            {
                string[] linkIds = linkFullId.Split('.');
                string linkId = string.Empty;
                string linkActionParameter = string.Empty;
                // Requires exactly one dot: "a.b.c" splits into three parts and is rejected, so a
                // parameter cannot itself contain a dot.
                if (linkIds.Length == 2)
                {
                    linkId = linkIds[0];
                    linkActionParameter = linkIds[1];

                    // The id part is the action id that GetTextLinkFormat writes before the dot in
                    // the link tag.
                    TownJournalTextLink textLink = GetItem(linkId);
                    if (textLink != null)
                    {
                        textLink.TriggerAction(linkActionParameter);
                    }
                    else
                    {
                        logOwner.LogWarning($"Link with id: {linkId} was not found in the registered links !", CLogLevel.Error);
                    }
                }
                else
                {
                    logOwner.LogWarning($"Link with id: {linkFullId} is not correcty formatted, must have 2 values separated by a '.'", CLogLevel.Error);
                }
            }
            else
            {
                // Ids with no dot at all are logged without the error level that the other two
                // cases pass.
                logOwner.LogWarning($"Couldn't trigger text link with full id: {linkFullId}");
            }
        }
    }
}
