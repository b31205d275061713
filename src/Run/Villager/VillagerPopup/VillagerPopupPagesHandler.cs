/*
 * Allows the villager popup to switch pages only while it is open on a villager who is in town and
 * alive.
 */
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.VillagerPopup
{
    public class VillagerPopupPagesHandler : PopupPagesHandler
    {
        protected override bool CanChangePage
        {
            get => TPSingleton<UILinker>.Instance.VillagerPopup.CurrentOpened && TPSingleton<UILinker>.Instance.VillagerPopup.Villager.IsInTown && TPSingleton<UILinker>.Instance.VillagerPopup.Villager.IsDead == false;
        }
    }
}
