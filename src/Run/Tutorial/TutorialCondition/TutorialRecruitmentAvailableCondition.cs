/*
 * Reports whether neighbour recruitment is available. On each availability change of the
 * recruitment object, it re-evaluates and publishes the result through CheckConditionChanged, so
 * both true and false reach subscribers.
 */
using Kingdom.Run.Neighbourhood;
using TPLib;

namespace Kingdom.Run.Tutorial.TutorialCondition
{
    public class TutorialRecruitmentAvailableCondition : TutorialConditionWithListener
    {
        public override void AddListener()
        {
            // Skipped when the manager or its recruitment object is missing, in which case no
            // changes are ever published.
            if (TPSingleton<NeighbourhoodManager>.Exist()
                && TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment != null)
            {
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.OnRecruitmentAvailableChanged += CheckConditionChanged;
            }
        }

        public override bool IsConditionMet()
        {
            // Any missing piece makes the condition false rather than throwing.
            return TPSingleton<NeighbourhoodManager>.Exist()
                && TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment != null
                && TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.IsRecruitmentAvailable;
        }

        public override void RemoveListener()
        {
            if (TPSingleton<NeighbourhoodManager>.Exist()
                && TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment != null)
            {
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.OnRecruitmentAvailableChanged -= CheckConditionChanged;
            }
        }
    }
}
