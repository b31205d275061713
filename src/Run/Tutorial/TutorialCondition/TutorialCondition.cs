/*
 * Base for tutorial conditions; each subclass answers IsConditionMet on demand.
 */
namespace Kingdom.Run.Tutorial.TutorialCondition
{
    public abstract class TutorialCondition
    {
        public abstract bool IsConditionMet();
    }
}
