/*
 * Combines anchor conditions with a logical AND: a display matches only if every condition accepts
 * it. Checking stops at the first rejection, and a null or empty array accepts any display.
 */
using UnityEngine;

namespace Kingdom.Run.Tutorial
{
    public class TutorialEntryAnchorConditions
    {
        [SerializeField]
        private TutorialEntryAnchorCondition[] conditions = new TutorialEntryAnchorCondition[0];
        
        public bool AreMatchingAnchorDisplay(TutorialEntry tutorialEntry, Display.TutorialBoxAnchorDisplay anchorDisplay)
        {
            if (conditions == null || conditions.Length == 0)
            {
                return true;
            }

            for (int cI = 0; cI < conditions.Length; cI++)
            {
                if (!conditions[cI].IsMatchingAnchorDisplay(tutorialEntry, anchorDisplay))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
