/*
 * Launches the trigger when the town builder reports a change in its assigned tickets and at least
 * one ticket is then assigned. AddListener and RemoveListener attach and detach the same handler
 * on the builder. Both do nothing when the town manager or its building owner is missing.
 */
using TPLib;
using Kingdom.Run.Town;
using Kingdom.Run.Building;

namespace Kingdom.Run.Tutorial.SequenceTrigger
{
    public class TutorialBuilderTicketAssignedChangedTrigger : TutorialSequenceTrigger
    {
        public override string TriggerInfoText => "The amount of <b>tickets assigned</b> from the builder changed.";

        public override void AddListener()
        {
            if (TPSingleton<TownManager>.Exist()
                && TPSingleton<TownManager>.Instance.BuildingOwner != null)
            {
                TPSingleton<TownManager>.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged += CheckAssignedTicketChanged;
            }
        }

        public override void RemoveListener()
        {
            if (TPSingleton<TownManager>.Exist()
                && TPSingleton<TownManager>.Instance.BuildingOwner != null)
            {
                TPSingleton<TownManager>.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged -= CheckAssignedTicketChanged;
            }
        }

        protected virtual void CheckAssignedTicketChanged()
        {
            // A change down to zero does not launch. For example, going from 2 tickets to 0 is
            // ignored, while going from 0 to 1 launches.
            if (TPSingleton<TownManager>.Instance.BuildingOwner.Builder.AssignedTickets > 0)
            {
                LaunchTrigger();
            }
        }
    }
}
