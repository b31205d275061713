/*
 * Opens the castle popup from a journal link. The parameter must be non-empty but is otherwise
 * unused. If the castle popup is not already open, every popup is closed first; the castle popup
 * is then refreshed and opened.
 */
namespace Kingdom.Run.Town.TownJournal.TextLink
{
    using Application.Generic;
    
    using UnityEngine;

    [CreateAssetMenu(fileName = "Castle Popup Text Link", menuName = "Kingdom/Town Journal/Text Link/Castle Popup", order = 0)]
    public class TownJournaCastlePopupTextLink : TownJournalTextLink
    {
        public override void TriggerAction(string actionParameter)
        {
            if (!string.IsNullOrEmpty(actionParameter))
            {
                if (!TPLib.TPSingleton<UILinker>.Instance.CastlePopup.CurrentOpened)
                {
                    Kingdom.Application.Generic.Popup.Popup.CloseAll();
                }
                TPLib.TPSingleton<UILinker>.Instance.CastlePopup.Refresh();
                TPLib.TPSingleton<UILinker>.Instance.CastlePopup.Open();
            }
        }
    }
}
