/*
 * Is met when every configured service, looked up by Id in the town's service owner, is activated
 * and its final value passes the chosen comparison against the target value. One handler listens
 * to each targeted service's OnValueChanged, so a change in any one of them re-checks all of them.
 */
using Framework.Save;
using Kingdom.Run.Service;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using static TPHelpers;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    /// <summary>
    /// This <see cref="ObjectiveCondition"/> checks if the provided <see cref="Service"/>s are at the targetted value.
    /// </summary>
    public class ServiceValueCondition : ObjectiveCondition
    {
        [SerializeField]
        private Service.Service[] targetedServices = default;
        [SerializeField]
        private float targetedValue = default;
        [SerializeField]
        private E_GenericComparison comparison = E_GenericComparison.Equal;

        private bool isValid = false;

        protected override bool CheckConditionMet()
        {
            return this.isValid;
        }

        protected override void RegisterEvents()
        {
            foreach (Service.Service service in this.targetedServices)
                TownManager.Instance.ServicesOwner.GetServiceById(service.Id).OnValueChanged += this.ServiceValueChanged;
        }

        protected override void UnregisterEvents()
        {
            foreach (Service.Service service in this.targetedServices)
                TownManager.Instance.ServicesOwner.GetServiceById(service.Id).OnValueChanged -= this.ServiceValueChanged;
        }

        private void ServiceValueChanged()
        {
            if (this.IsConditionMet)
                return;

            int servicesValidated = 0;
            foreach (Service.Service service in this.targetedServices)
            {
                Service.Service serviceChecked = TownManager.Instance.ServicesOwner.GetServiceById(service.Id);

                // An inactive service ends the check at once, leaving the flag false and skipping
                // UpdateConditionProgress.
                if (!serviceChecked.Activated)
                {
                    this.isValid = false;
                    return;
                }

                if (serviceChecked.FinalValue.GenericComparison(this.targetedValue, this.comparison))
                    servicesValidated++;
            }

            // Every service must pass: with three targeted services of which two pass the
            // comparison, 2 != 3 and the flag is false.
            this.isValid = servicesValidated == this.targetedServices.Length;

            UpdateConditionProgress();
        }
    }
}
