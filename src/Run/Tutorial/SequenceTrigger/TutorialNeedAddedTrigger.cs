/*
 * Launches when any need owner adds a need whose required resource has the same Id as the
 * configured resource. The event is static, so needs added anywhere are checked.
 */
using Kingdom.Run.Villager.Citizen.Need;
using UnityEngine;

namespace Kingdom.Run.Tutorial.SequenceTrigger
{
    public class TutorialNeedAddedTrigger : TutorialSequenceTrigger
    {
        public override string TriggerInfoText => "A need linked to the resource <b>" + this.resource?.Id + "</b> has been added.";

        [Tooltip("Resource related to the need")]
        [SerializeField] private Resource.Resource resource;

        public override void AddListener()
        {
            NeedOwner.OnNeedAdded += CheckNeedAdded;
        }

        public override void RemoveListener()
        {
            NeedOwner.OnNeedAdded -= CheckNeedAdded;
        }

        protected virtual void CheckNeedAdded(QuantifiedNeed newNeed)
        {
            // A null need, or a need with no resource, never launches. Ids are compared, so a
            // different Resource object with the same Id matches.
            if (newNeed != null
                && newNeed.Need.ResourceNeeded != null
                && newNeed.Need.ResourceNeeded.Id == this.resource.Id)
            {
                LaunchTrigger();
            }
        }
    }
}
