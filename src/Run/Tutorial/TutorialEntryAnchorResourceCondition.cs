/*
 * Matches a resource display to an entry when both refer to the same resource id; other display
 * types never match.
 */
using Kingdom.Run.Resource;
using Kingdom.Run.Tutorial.Display;
using UnityEngine.Serialization;

namespace Kingdom.Run.Tutorial
{
    public class TutorialEntryAnchorResourceCondition : TutorialEntryAnchorCondition
    {
        public override bool IsMatchingAnchorDisplay(TutorialEntry tutorialEntry, TutorialBoxAnchorDisplay anchorDisplay)
        {
            TutorialBoxAnchorDisplayResource castedAD = anchorDisplay as TutorialBoxAnchorDisplayResource;

            if (castedAD != null)
            {
                // A display with no linked resource never matches.
                Resource.Resource resource = castedAD.LinkedResourceDisplay.LinkedResource;
                if (resource == null) return false;

                // The entry's own static data takes precedence over the sequence's data, and if
                // neither names a resource the display is rejected. Example: static resource X,
                // sequence resource Y and a display showing Y give false.
                if (tutorialEntry.StaticDataList != null && tutorialEntry.StaticDataList.Resource != null)
                {
                    return tutorialEntry.StaticDataList.Resource.Id == resource.Id;
                }
                if (tutorialEntry.LinkedSequence.SequenceDataList != null && tutorialEntry.LinkedSequence.SequenceDataList.Resource != null)
                {
                    return tutorialEntry.LinkedSequence.SequenceDataList.Resource.Id == resource.Id;
                }
            }
            
            return false;
        }
    }
}
