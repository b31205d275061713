/*
 * Fills the mentor effects tooltip with one effect box per effect. When the pooled list holds too
 * few boxes it grows from a prefab; surplus boxes are then hidden and each visible one is pointed
 * at its effect.
 */
using System.Collections.Generic;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Villager;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingPopup.Mentoring.Display
{
    public class MentorEffectsTooltip : MentoringEffectsTooltip
    {
        [SerializeField] private List<MentoringEffectsTooltipEffect> effectsBox;
        [SerializeField] private MentoringEffectsTooltipEffect effectBoxPrefab;
        [SerializeField] private RectTransform effectBoxParent;

        protected override void RefreshEffects()
        {
            if (Effects != null)
            {
                // Ensures the pool holds at least as many boxes as there are effects before the
                // loop indexes into it.
                CheckEnoughEffects(Effects.Length);
    
                for (int i = 0; i < effectsBox.Count; i++)
                {
                    // Boxes past the effect count are deactivated rather than destroyed, so they
                    // can be reused when a later slot has more effects.
                    effectsBox[i].gameObject.SetActive(i < Effects.Length);
                    if (i < Effects.Length)
                    {
                        effectsBox[i].ChangeEffect(Effects[i]);
                        effectsBox[i].Refresh();
                    }
                }
            }
        }

        private void CheckEnoughEffects(int effectNeededCount)
        {
            // Returns without instantiating when the pool is already large enough.
            if (effectsBox.Count >= effectNeededCount)
            {
                return;
            }

            for (int i = 0; i < effectNeededCount; i++)
            {
                effectsBox.Add(Instantiate(effectBoxPrefab, effectBoxParent));
            }
        }
    }
}
