/*
 * Launches on every change event of the town's copy of the configured resource, without looking at
 * the new value. The configured resource is used only for its Id. Both listener methods look up
 * the resource with that Id in the town's resources owner, then attach to or detach from the
 * instance found.
 */
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Tutorial.SequenceTrigger
{
    public class TutorialResourceChangedTrigger : TutorialSequenceTrigger
    {
        public override string TriggerInfoText => "The resource <b>" + this.resource?.Id + "</b> value changed.";

        [SerializeField] private Kingdom.Run.Resource.Resource resource;

        public override void AddListener()
        {
            if (TPSingleton<TownManager>.Exist() 
                && TPSingleton<TownManager>.Instance.ResourcesOwner != null)
            {
                // If the lookup finds nothing, no handler is attached and the trigger stays
                // silent.
                Kingdom.Run.Resource.Resource r = TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(this.resource.Id);
                if (r != null)
                {
                    r.OnResourceChanged += CheckResourceChanged;
                }
            }
        }

        public override void RemoveListener()
        {
            if (TPSingleton<TownManager>.Exist() 
                && TPSingleton<TownManager>.Instance.ResourcesOwner != null)
            {
                // The same lookup as AddListener, so the handler is detached from whatever
                // instance the owner returns for that Id.
                Kingdom.Run.Resource.Resource r = TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(this.resource.Id);
                if (r != null)
                {
                    r.OnResourceChanged -= CheckResourceChanged;
                }
            }
        }

        protected virtual void CheckResourceChanged()
        {
            LaunchTrigger();
        }

    }
}
