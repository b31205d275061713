/*
 * Opens ServiceTooltip for the assigned service. When content is set, it first turns the tooltip
 * toward the configured direction, then passes the service found by Id in the town's service
 * owner.
 */
namespace Kingdom.Run.Service.Display
{
    using TPLib.UI;
    using System;
    using UnityEngine;
    using Kingdom.Run.Town;

    public class ServiceTooltipDisplayer : TooltipBaseDisplayer
    {
        public Service Service { get; private set; }
        protected override Type TooltipType => typeof(ServiceTooltip);

        #region #FIELDS_SECTION ▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂

        /// <summary>
        /// Direction applied to the tooltip each time content is set, when the tooltip's follow
        /// element is directional.
        /// </summary>
        [SerializeField] private Direction displayDirection;

        #endregion

        public void ChangeService(Service newService)
        {
            // Setting the same service does nothing, and a null service keeps the tooltip from
            // opening.
            if (newService == this.Service) return;
            this.Service = newService;
        }

        protected override bool CanDisplayTooltip()
        {
            return this.Service != null;
        }

        protected override void SetTooltipContent(TooltipBase tooltip)
        {
            base.SetTooltipContent(tooltip);
            var serviceTooltip = (ServiceTooltip)tooltip;
            serviceTooltip.DirectedFollowElement?.ChangeDirection(this.displayDirection);
            serviceTooltip.SetContent(TownManager.Instance.ServicesOwner.GetServiceById(this.Service.Id));
        }
    }
}
