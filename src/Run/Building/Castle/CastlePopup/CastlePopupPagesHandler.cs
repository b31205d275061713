/*
 * Page changes in the castle popup are allowed only while the popup reports it is currently
 * opened.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using TPLib;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
    public class CastlePopupPagesHandler : PopupPagesHandler
    {
        protected override bool CanChangePage
            => TPSingleton<UILinker>.Instance.CastlePopup.CurrentOpened;
    }
}
