using UnityEngine;

namespace Kingdom.Run.Tutorial.TutorialCondition
{
    /// <summary>
    /// Combines a serialized list of conditions with a logical AND.
    /// </summary>
    public class TutorialConditions
    {
        [SerializeField] private TutorialCondition[] conditions;

        public virtual bool AreConditionsMet()
        {
            // An unset or empty list counts as met.
            if (conditions == null || conditions.Length == 0)
            {
                return true;
            }
            
            for (int i = 0; i < conditions.Length; i++)
            {
                // Stops at the first unmet condition. For example, with three conditions and the
                // second false, the third is never evaluated.
                if (!conditions[i].IsConditionMet())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
