/*
 * Lets the popup change page only while the neighbourhood popup reports itself as currently
 * opened, by overriding the base handler's CanChangePage check.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using TPLib;

namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
    public class NeighbourhoodPopupPagesHandler : PopupPagesHandler
    {
        protected override bool CanChangePage => TPSingleton<UILinker>.Instance.NeighbourhoodPopup.CurrentOpened;
    }
}
