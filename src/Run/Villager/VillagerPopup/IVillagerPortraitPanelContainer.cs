/*
 * Hideable portrait panel that exposes its GameObject and can switch villager, refresh and show
 * itself.
 */
using Kingdom.Application.Generic;
using UnityEngine;

namespace Kingdom.Run.Villager.VillagerPopup
{
    public interface IVillagerPortraitPanelContainer : IHideable
    {
        GameObject GameObject { get; }

        void ChangeVillager(Villager newVillagerSlot);
        void Refresh();
        void Show();
    }
}
