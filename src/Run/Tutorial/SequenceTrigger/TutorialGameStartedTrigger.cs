/*
 * Launches each time the scene loader raises its run-started event. The handler does no filtering,
 * so every run start launches.
 */
using Kingdom.Application.Generic;
using TPLib;

namespace Kingdom.Run.Tutorial.SequenceTrigger
{
    public class TutorialGameStartedTrigger : TutorialSequenceTrigger
    {
        public override string TriggerInfoText => "The game started";

        public override void AddListener()
        {
            TPSingleton<SceneLoader>.Instance.OnRunStarted += CheckGameStarted;
        }

        public override void RemoveListener()
        {
            TPSingleton<SceneLoader>.Instance.OnRunStarted -= CheckGameStarted;
        }

        protected virtual void CheckGameStarted()
        {
            LaunchTrigger();
        }
    }
}
