/*
 * Launches when the neighbour recruitment object reports an availability change and recruitment is
 * then available. Attaching and detaching go through the neighbourhood manager's recruitment
 * object. Both are skipped when the manager or that object is missing.
 */
using Kingdom.Run.Neighbourhood;
using TPLib;

namespace Kingdom.Run.Tutorial.SequenceTrigger
{
    public class TutorialNeighbourRecruitmentAvailableTrigger : TutorialSequenceTrigger
    {
        public override string TriggerInfoText => "A neighbour is available to recruit.";

        public override void AddListener()
        {
            if (TPSingleton<NeighbourhoodManager>.Exist()
                && TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment != null)
            {
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.OnRecruitmentAvailableChanged += CheckRecruitmentAvailableChanged;
            }
        }

        public override void RemoveListener()
        {
            if (TPSingleton<NeighbourhoodManager>.Exist()
                && TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment != null)
            {
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.OnRecruitmentAvailableChanged -= CheckRecruitmentAvailableChanged;
            }
        }

        protected virtual void CheckRecruitmentAvailableChanged()
        {
            // A change to unavailable does not launch; only the available state does.
            if (TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.IsRecruitmentAvailable)
            {
                LaunchTrigger();
            }
        }
    }
}
