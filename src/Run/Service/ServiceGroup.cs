/*
 * Presents several services as one. Init resolves each authored member by Id to the instance held
 * by the town's ServicesOwner and relays their value changes. Writes such as ChangeValue and
 * SetActivated go to every member, while most reads average over the members. The group's Init
 * sets up no start value, modifier or activation hook of its own.
 */
using System.Linq;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Service
{
    /// <summary>
    /// Aggregate multiple <see cref="Service"/> and makes them act as one service.
    /// </summary>
    [CreateAssetMenu(fileName = "Service Group 01", menuName = "Kingdom/Service/New Service Group", order = 0)]
    public class ServiceGroup : Service
    {
        [SerializeField]
        private Service[] services;

        ///<summary>
        ///Service composing this group.
        ///</summary>
        public Service[] Services { get; set; }
        public override Service CreateInstance()
        {
            return CreateInstance<ServiceGroup>();
        }
        /// <summary>
        /// Integer average that truncates, e.g. member indexes 1 and 2 give 1.
        /// </summary>
        public override int CurrentStepIndex => Services.Sum(x => x.CurrentStepIndex) / Services.Length;

        public override void Copy(Service serviceToCopy)
        {
            base.Copy(serviceToCopy);
            var serviceGroupToCopy = serviceToCopy as ServiceGroup;
            if (serviceGroupToCopy != null)
            {
                services = serviceGroupToCopy.services;
            }
        }

        /// <summary>
        /// Forwards the change to each member without the duration, then sets FinalValue to the
        /// members' mean rounded to one decimal away from zero, e.g. 10, 20 and 25 give 18.3. The
        /// group's own sources are not touched.
        /// </summary>
        public override void ChangeValue(float valueToAdd, string source = "", string subSource = "Default", int duration = -1)
        {
            if (valueToAdd == 0f)
            {
                return;
            }
            for (int i = 0; i < Services.Length; ++i)
            {
                Services[i].ChangeValue(valueToAdd, source, subSource);
            }
            FinalValue = (float)decimal.Round((decimal)Services.Sum(x => x.FinalValue) / Services.Length, 1, System.MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Members are looked up by Id, so the group follows the registered instances, and those
        /// must exist before this runs. Each member's OnValueChanged re-raises the group's own
        /// event.
        /// </summary>
        public override void Init()
        {
            Services = new Service[services.Length];
            for (int i = 0; i < services.Length; ++i)
            {
                Services[i] = TownManager.Instance.ServicesOwner.GetServiceById(services[i].Id);
                Services[i].OnValueChanged += TriggerOnValueChanged;
            }
            ServiceSteps = new System.Collections.Generic.SortedList<int, ServiceStep>();
            for (int i = 0; i < protectedServiceSteps.Count; i++)
            {
                ServiceStep serviceStep = null;
                if (protectedServiceSteps.Values[i] is not null)
                {
                    serviceStep = new ServiceStep();
                    serviceStep.Copy(protectedServiceSteps.Values[i]);
                    serviceStep.Init(this);
                }
                ServiceSteps.Add(protectedServiceSteps.Keys[i], serviceStep);
            }
        }

        public override float GetCompletion()
        {
            float value = 0;
            for (int i = 0; i < Services.Length; ++i)
            {
                value += Services[i].GetCompletion();
            }
            return value / Services.Length;
        }

        /// <summary>
        /// The group's own activated flag stays unchanged.
        /// </summary>
        public override void SetActivated(bool value)
        {
            for (int i = 0; i < Services.Length; ++i)
            {
                Services[i].SetActivated(value);
            }
        }

        /// <summary>
        /// Reads only the group's own source list, not the members' lists.
        /// </summary>
        public override ServiceSource GetSourceDetails(string sourceId)
        {
            return base.GetSourceDetails(sourceId);
        }

        protected override void RefreshOnActivateStateChanged()
        {
            //Effects are handled by services themselves.
        }
        public override bool HasSource(string sourceId)
        {
            var hasSource = false;
            for (int i = 0; i < Services.Length; ++i)
            {
                hasSource |= Services[i].HasSource(sourceId);
            }
            return hasSource;
        }
        /// <summary>
        /// Members lacking the source count as 0, e.g. 10 and a missing source give 5.
        /// </summary>
        public override float GetSourceAmount(string sourceId)
        {
            return Services.Sum(x => x.GetSourceAmount(sourceId)) / Services.Length;
        }

        public override bool HasSubSource(string sourceId, string subSourceId)
        {
            for (int i = 0; i < Services.Length; ++i)
            {
                if (Services[i].HasSubSource(sourceId, subSourceId))
                {
                    return true;
                }
            }
            return false;
        }
        public override float GetSubSourceAmount(string sourceId, string subSourceId)
        {
            return Services.Sum(x => x.GetSubSourceAmount(sourceId, subSourceId)) / Services.Length;
        }
    }
}
