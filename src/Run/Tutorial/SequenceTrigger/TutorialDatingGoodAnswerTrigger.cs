/*
 * Launches each time the player picks an answer flagged as good in a dating scene. The handler is
 * attached to and detached from the dating scenes player's current instance. When there is no
 * instance, AddListener subscribes nothing.
 */
using Kingdom.Run.Couple.DatingScene;

namespace Kingdom.Run.Tutorial.SequenceTrigger
{
    public class TutorialDatingGoodAnswerTrigger : TutorialSequenceTrigger
    {
        public override string TriggerInfoText => "A <b>good answer</b> has been selected in the dating phase.";

        public override void AddListener()
        {
            if (DatingScenesPlayer.Instance != null)
            {
                DatingScenesPlayer.Instance.OnPlayerAnswerSelected += CheckPlayerAnswer;
            }
        }

        public override void RemoveListener()
        {
            if (DatingScenesPlayer.Instance != null)
            {
                DatingScenesPlayer.Instance.OnPlayerAnswerSelected -= CheckPlayerAnswer;
            }
        }

        protected virtual void CheckPlayerAnswer(DatingSceneTopicAnswer topicAnswer)
        {
            // Answers not flagged as good are ignored, so a wrong answer never launches.
            if (topicAnswer.IsGoodAnswer)
            {
                LaunchTrigger();
            }
        }
    }
}
