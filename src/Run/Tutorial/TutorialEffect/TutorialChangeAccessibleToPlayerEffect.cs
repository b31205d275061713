/*
 * Sets the accessible-to-player flag of every configured target to one serialized value when a
 * tutorial fires this effect.
 */
using UnityEngine;

namespace Kingdom.Run.Tutorial.TutorialEffect
{
    public class TutorialChangeAccessibleToPlayerEffect : TutorialEffect
    {
        [SerializeField]
        private bool isAccessible;

        [SerializeField]
        private TutorialAccessibleToPlayerTarget[] targets;

        public override void TriggerEffect()
        {
            if (targets == null || targets.Length == 0)
                return;

            for (int i = 0; i < targets.Length; i++)
            {
                // A target that resolves to null is skipped, and the loop goes on to the rest.
                targets[i].GetAccessibleToPlayerTarget()?.ChangeIsAccessibleToPlayer(isAccessible);
            }
        }
    }
}
