/*
 * Reports whether the tutorial's main-loop last sequence is complete, reading it from the tutorial
 * manager's sequences owner.
 */
namespace Kingdom.Run.Tutorial.TutorialCondition
{
    public class TutorialMainLoopComplete : TutorialCondition
    {
        public override bool IsConditionMet()
        {
            if (!TPLib.TPSingleton<TutorialManager>.Exist()
                || TPLib.TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner == null)
            {
                // Without a manager or sequences owner the condition fails.
                return false;
            }
            TutorialSequence mainloopSequence = TPLib.TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.MainLoopLastSequence;
            if (mainloopSequence == null)
            {
                // When the owner has no such sequence, the condition counts as met.
                return true;
            }
            return mainloopSequence.CurrentState == SequenceState.Complete;
        }
    }
}
