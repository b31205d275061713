/*
 * Shows the icon of one service for a worker slot's effect. ChangeService looks the service up by
 * id in the town's services and stores that instance, which is null when no service has that id.
 * Refresh then sets the icon from the stored service's id and does nothing while none is stored.
 */
using TPLib;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Service;
using Kingdom.Run.Town;
using TPLib.UI.Tooltips.TooltipClassInterface;
using TPLib.UI.Tooltips;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class WorkerSlotServiceEffectDisplay : MonoBehaviour
    {
        public WorkerSlot WorkerSlot { get; private set; }
        public Service.Service LinkedService { get; private set; }
        [SerializeField] private Image effetIcon;
        [SerializeField] private DataSpriteDictionary iconsDictionary;
        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;

        public void ChangeService(Service.Service newService)
        {
            if (newService == LinkedService) return;

            LinkedService = TownManager.Instance.ServicesOwner.GetServiceById(newService.Id);
        }

        public void Refresh()
        {
            if (LinkedService == null) return;
            effetIcon.sprite = iconsDictionary.GetSpriteById(LinkedService.Id);
        }
    }
}
