/*
 * Listens on the static TutorialSequence state event, which carries the sequence whose state
 * changed. Any sequence qualifies, and states other than Triggered are ignored.
 */
namespace Kingdom.Run.Tutorial.SequenceTrigger
{
    /// <summary>
    /// Launches whenever any tutorial sequence enters the Triggered state.
    /// </summary>
    public class TutorialSequenceStateTrigger : TutorialSequenceTrigger
    {
        public override string TriggerInfoText => "A sequence has been launched.";

        public override void AddListener()
        {
            TutorialSequence.OnSequenceStateChanged += CheckSequenceStateChanged;
        }

        public override void RemoveListener()
        {
            TutorialSequence.OnSequenceStateChanged -= CheckSequenceStateChanged;
        }

        protected virtual void CheckSequenceStateChanged(TutorialSequence tutorialSequence)
        {
            if (tutorialSequence.CurrentState == SequenceState.Triggered)
            {
                LaunchTrigger();
            }
        }
    }
}
