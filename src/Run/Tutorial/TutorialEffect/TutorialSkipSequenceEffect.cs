/*
 * Skips a configured tutorial sequence when fired, and does nothing if no sequence is assigned.
 */
using UnityEngine;

namespace Kingdom.Run.Tutorial.TutorialEffect
{
    public class TutorialSkipSequenceEffect : TutorialEffect
    {
        [SerializeField]
        private TutorialSequence tutorialSequence;

        public override void TriggerEffect()
        {
            if (tutorialSequence == null)
                return;

            // Completes every entry and then the sequence itself.
            tutorialSequence.SkipSequence();
        }
    }
}
