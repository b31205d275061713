/*
 * Base for the actions a tutorial sequence runs when it is triggered or completes.
 */
namespace Kingdom.Run.Tutorial.TutorialEffect
{
    public abstract class TutorialEffect
    {
        public abstract void TriggerEffect();
    }
}
