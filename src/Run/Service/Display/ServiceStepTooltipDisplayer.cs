/*
 * Opens ServiceStepTooltip for a service and a step index. When content is set, it looks the
 * service up again by Id in the town's service owner and passes the current ServiceStepIndex.
 */
namespace Kingdom.Run.Service.Display
{
    using TPLib.UI;
    using System;
    using Kingdom.Run.Town;

    public class ServiceStepTooltipDisplayer : TooltipBaseDisplayer
    {
        public Service Service { get; private set; }
        public int ServiceStepIndex { get; set; } = 0;

        protected override Type TooltipType => typeof(ServiceStepTooltip);

        public void ChangeService(Service newService)
        {
            // Reassigning the same service is ignored, and a null service blocks display through
            // CanDisplayTooltip.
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
            ((ServiceStepTooltip)tooltip).SetContent(TownManager.Instance.ServicesOwner.GetServiceById(this.Service.Id), ServiceStepIndex);
        }
    }
}
