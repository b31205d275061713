/*
 * Tests whether the town can currently pay a resource cost, or, with inferior set, whether it
 * cannot. It also builds the tooltip line showing that resource and its current stock. Both
 * methods read live data on each call, and Copy carries the cost and the flag into the per-event
 * clone that EventConditions.Init makes.
 */
namespace Kingdom.Run.TownEvent.EventCondition
{
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
    using Kingdom.Run.Resource;
    using Kingdom.Run.Town;
    using System.Text;
    using TPLib;
    using TPLib.Localization;
    using TPLib.Log;
    using UnityEngine;
    using UnityEngine.Serialization;

    [System.Serializable]
    public class ResourceEventCondition : EventCondition
    {
		[SerializeField]
		[Tooltip("If true is it strictly less than resource cost or if false greater or equal to resource cost.")]
		private bool inferior;

		[SerializeField]
        private ResourceCost resourceNeeded;

        public override void Copy(EventCondition conditionToCopy)
        {
            ResourceEventCondition copyInstance = conditionToCopy as ResourceEventCondition;
            this.resourceNeeded = copyInstance.resourceNeeded;
			this.inferior = copyInstance.inferior;
        }

        public override EventCondition CreateInstance()
        {
            return new ResourceEventCondition();
        }

        public override void Init()
        {

        }

        public override bool IsConditionMet()
        {
            // IsPayable decides both cases. With inferior false the condition is met when the cost
            // is payable; with inferior true the result is inverted, so the condition holds only
            // while the cost cannot be paid.
            bool isConditionMet = this.inferior ? !resourceNeeded.IsPayable() : resourceNeeded.IsPayable();

            if (!isConditionMet)
            {
                TownManager.Instance.EventOwner.Log($"ResourceEventCondition is not met because we do not have {this.resourceNeeded.Amount} {this.resourceNeeded.Resource.Id}.", CLogLevel.Important);
            }

            return isConditionMet;
        }

        public override string GetLocalizedTextForEventTooltip()
        {
            var resourceLocalisationForEvent = new StringBuilder();


            // Builds three bold parts: the "EventTooltip_Resource" label formatted with the
            // localized resource id, the resource's localized name, and the live CurrentValue in
            // parentheses, e.g. label, name and "(12)".
            resourceLocalisationForEvent.AppendFormat("<b>{0}</b>",
                                                      Localizer.Format("EventTooltip_Resource", Localizer.Get(resourceNeeded.Resource.Id)))
                                        .AppendUnbreakableSpace();

            resourceLocalisationForEvent.AppendFormat("<b>{0}</b>",
                                                      Localizer.Get(resourceNeeded.Resource.NameLocaKey))
                                        .AppendSpace()
                                        .Append("(");

            // The stock shown comes from the town's ResourcesOwner by id, not from the configured
            // cost's amount.
            resourceLocalisationForEvent.AppendFormat("<b>{0}</b>",
                                          TownManager.Instance.ResourcesOwner.GetResourceById(resourceNeeded.Resource.Id).CurrentValue)
                            .Append(")");

            return resourceLocalisationForEvent.ToString();
        }
    }
}
