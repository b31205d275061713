/*
 * Launches when a configured resource's production changes and its total production is then below
 * zero. The resource is passed to the launch as tutorial data. Init collects the configured
 * resources' ids into a set that the production handler checks, so Init must run before production
 * events arrive.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using Kingdom.Run.Tutorial.EntryData;

namespace Kingdom.Run.Tutorial.SequenceTrigger
{
    public class TutorialNegativeResourceProductionTrigger : TutorialSequenceTrigger
    {
        public override string TriggerInfoText
        {
            get
            {
                // Each id is appended in bold followed by ", ", and the final separator is
                // trimmed, giving for example "...: <b>A</b>, <b>B</b>". An empty or unset array
                // leaves only the prefix.
                StringBuilder stringBuilder = new StringBuilder("Any of these resources that have a negative production : ");
                if (this.targetedResources != null && this.targetedResources.Length != 0)
                {
                    string stringSeparator = ", ";
                    for (int i = 0; i < this.targetedResources.Length; i++)
                    {
                        stringBuilder.Append("<b>" + this.targetedResources[i]?.Id + "</b>" + stringSeparator);
                    }
                    stringBuilder.Remove(stringBuilder.Length - stringSeparator.Length, stringSeparator.Length);
                }
                return stringBuilder.ToString();
            }
        }

        [SerializeField] private Kingdom.Run.Resource.Resource[] targetedResources;
        /// <summary>
        /// Built from targetedResources in Init. Null entries are skipped and a repeated id is kept
        /// once.
        /// </summary>
        private HashSet<string> tartgetedResourceIds;

        public override void AddListener()
        {
            Kingdom.Run.Resource.Resource.OnDetailedProductionChanged += CheckResourceProductionChanged;
        }

        public override void Init()
        {
            // A fresh set is created on each Init, so entries from an earlier Init do not linger.
            this.tartgetedResourceIds = new HashSet<string>();
            if (this.targetedResources != null && this.targetedResources.Length != 0)
            {
                for (int i = 0; i < this.targetedResources.Length; i++)
                {
                    if (this.targetedResources[i] != null
                        && !this.tartgetedResourceIds.Contains(this.targetedResources[i].Id))
                    {
                        this.tartgetedResourceIds.Add(this.targetedResources[i].Id);
                    }
                }
            }

            base.Init();
        }

        public override void RemoveListener()
        {
            Kingdom.Run.Resource.Resource.OnDetailedProductionChanged -= CheckResourceProductionChanged;
        }

        protected virtual void CheckResourceProductionChanged(Kingdom.Run.Resource.Resource resource)
        {
            // Ignores resources that are not listed, not produced, or whose total production is
            // zero or more. For example, a total of -3 launches and a total of 0 does not.
            if (this.tartgetedResourceIds.Contains(resource.Id)
                && resource.IsProduced
                && resource.ResourceProduction.GetTotalProduction() < 0)
            {
                // The resource that went negative is wrapped in a TutorialResourceData and handed
                // to LaunchTrigger.
                LaunchTrigger(new TutorialResourceData() { LinkedResource = resource });
            }
        }
    }
}
