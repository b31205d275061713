/*
 * Base for one test that a tutorial anchor applies to a candidate display for a given entry.
 */
using Kingdom.Run.Tutorial.Display;

namespace Kingdom.Run.Tutorial
{
    public abstract class TutorialEntryAnchorCondition
    {
        public abstract bool IsMatchingAnchorDisplay(TutorialEntry tutorialEntry, TutorialBoxAnchorDisplay anchorDisplay);
    }
}
