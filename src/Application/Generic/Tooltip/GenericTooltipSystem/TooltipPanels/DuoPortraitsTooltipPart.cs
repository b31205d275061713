/*
 * Tooltip part that shows two villager portraits with an icon between them, fed by a client
 * implementing ITooltipDuoPortraitsClient. The first villager is required, and without it the part
 * hides. The second villager is optional, and its panel is shown or hidden through its canvas
 * group. The icon is enabled only when a sprite is given.
 */
using Framework;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Villager.Identity.Portrait;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipPanels
{
    /// <summary>
    /// Gives display of two villagers
    /// </summary>
    public class DuoPortraitsTooltipPart : TPGenericTooltipPart
    {
        [SerializeField]
        private VillagerPortraitPanel firstVillagerPanel;
        [SerializeField]
        private VillagerPortraitPanel secondVillagerPanel;
        [SerializeField]
        private CanvasGroup secondVillagerCanvasGroup;
        [SerializeField]
        private Image middleIcon;
        
        protected override void Refresh()
        {
            ITooltipDuoPortraitsClient headerClient = currentClient as ITooltipDuoPortraitsClient;

            // Other clients leave the panels as they were.
            if (headerClient == null)
            {
                return;
            }
            
            var villager = headerClient.GetPortraitsFirstVillager();
            if (villager == null)
            {
                Hide();
                return;
            }
            firstVillagerPanel.ChangeVillager(villager);
            firstVillagerPanel.Refresh();

            villager = headerClient.GetPortraitsSecondVillager();
            // The second villager is handed over and refreshed even when null; in that case only
            // the canvas group below hides the panel.
            secondVillagerPanel.ChangeVillager(villager);
            
            secondVillagerPanel.Refresh();
            secondVillagerCanvasGroup.Display(villager != null);

            middleIcon.sprite = headerClient.GetPortraitsIcon();
            middleIcon.enabled = middleIcon.sprite != null;

        }
    }
}
