/*
 * Checks a service's live gauge value against a configured threshold with a selectable comparison,
 * and fails outright while the service is not activated. The live service is looked up by the
 * configured service's Id from TownManager's ServicesOwner on each call.
 */
namespace Kingdom.Run.TownEvent.EventCondition
{
    using Kingdom.Run.Service;
    using Kingdom.Run.Town;
    using TPLib;
    using TPLib.Log;
    using UnityEngine;
    using UnityEngine.Serialization;

    [System.Serializable]
    public class ServiceGaugeEventCondition : EventCondition
    {
        [SerializeField]
        private Service service;

        /// <summary>
        /// The comparison gets the live FinalValue as its first operand and serviceValue as its
        /// second; it defaults to GreaterOrEqualTo.
        /// </summary>
        [SerializeField]
        private TPHelpers.E_GenericComparison comparisonType = TPHelpers.E_GenericComparison.GreaterOrEqualTo;

        /// <summary>
        /// Range only limits the inspector input to 0–1000.
        /// </summary>
        [SerializeField]
        [Range(0, 1000)]
        private float serviceValue;

        public override void Copy(EventCondition conditionToCopy)
        {
            var copyInstance = conditionToCopy as ServiceGaugeEventCondition;
            this.service = copyInstance.service;
            this.comparisonType = copyInstance.comparisonType;
            this.serviceValue = copyInstance.serviceValue;
        }

        public override EventCondition CreateInstance()
        {
            return new ServiceGaugeEventCondition();
        }

        public override void Init()
        {

        }

        public override bool IsConditionMet()
        {
            var serviceInstance = TownManager.Instance.ServicesOwner.GetServiceById(service.Id);
            // An inactive service fails before any comparison runs, so no comparison type can make
            // it pass.
            if (!serviceInstance.Activated)
            {
                TownManager.Instance.EventOwner.Log($"ServiceGaugeEventCondition is not met because the service is not yet activated.", CLogLevel.Important);
                return false;
            }

            var serviceValueTemp = serviceInstance.FinalValue;
            bool isConditionMet = TPHelpers.GenericComparison(serviceValueTemp, this.serviceValue, this.comparisonType);

            if (!isConditionMet)
            {
                TownManager.Instance.EventOwner.Log($"ServiceGaugeEventCondition is not met because we need the value of {this.service.Id} to be {this.comparisonType.ToText()} than {this.serviceValue}.", CLogLevel.Important);
            }

            return isConditionMet;
        }
    }
}
