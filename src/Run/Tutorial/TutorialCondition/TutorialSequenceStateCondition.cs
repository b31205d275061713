/*
 * Met when the configured sequence's current state equals the configured state. An unset sequence
 * is never met.
 */
using UnityEngine;

namespace Kingdom.Run.Tutorial.TutorialCondition
{
    public class TutorialSequenceStateCondition : TutorialCondition
    {
        [SerializeField] private TutorialSequence sequence;
        [SerializeField] private SequenceState state;

        public override bool IsConditionMet()
        {
            if (sequence == null)
            {
                return false;
            }
            return this.sequence.CurrentState == state;
        }
    }
}
