/*
 * Tooltip client that supplies two villagers and one sprite icon, for a tooltip that shows a pair
 * of portraits.
 */
using TPLib.UI.Tooltips.TooltipClassInterface;
using Kingdom.Run.Villager;
using UnityEngine;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces
{
    public interface ITooltipDuoPortraitsClient : ITooltipClient
    {
        public Villager GetPortraitsFirstVillager();

        public Villager GetPortraitsSecondVillager();

        public Sprite GetPortraitsIcon();
    }
}
