/*
 * Shows a pooled text bubble listing a need's effects whenever the tracked QuantifiedNeed fires
 * its satisfied or unsatisfied event. ChangeNeed moves the two event subscriptions from the old
 * need to the new one, and OnDestroy drops them. Each handler picks the matching effect array and
 * hands it to ShowBubbleEffects, which joins the descriptions and asks the shared bubble pool to
 * display them.
 */
using Kingdom.Application.Generic.Feedback;
using Kingdom.Application.Generic.Pool;
using Kingdom.Run.Villager.Citizen.Need.NeedEffect;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Citizen.Need.Display {
    public class NeedBubbleDisplayer : GenericBubbleDisplayer {

        public QuantifiedNeed Need { get; private set; }

        public void ChangeNeed(QuantifiedNeed newNeed) {
            // Assigning the same need again returns early, so handlers are never added twice to
            // one need.
            if (newNeed == this.Need) return;

            // Old need release
            if (this.Need != null) {
                this.Need.OnSatisfiedEffectTriggered -= ShowSatisfiedBubble;
                this.Need.OnUnsatisfiedEffectTriggered -= ShowUnsatisfiedBubble;
            }

            // New need
            if (newNeed != null) {
                newNeed.OnSatisfiedEffectTriggered += ShowSatisfiedBubble;
                newNeed.OnUnsatisfiedEffectTriggered += ShowUnsatisfiedBubble;
            }
            
            this.Need = newNeed;
        }
        
        private void OnDestroy() {
            if (this.Need != null) {
                this.Need.OnSatisfiedEffectTriggered -= ShowSatisfiedBubble;
                this.Need.OnUnsatisfiedEffectTriggered -= ShowUnsatisfiedBubble;
            }
        }

        /// <summary>
        /// Descriptions are joined with newlines and no trailing one: two effects "A" and "B" give
        /// "A\nB". A null or empty array shows no bubble.
        /// </summary>
        private void ShowBubbleEffects(NeedEffect.NeedEffect[] effects) {
            if (effects == null || effects.Length == 0) return;

            string bubbleText = string.Empty;
            for (int i = 0; i < effects.Length; i++) {
                if (i > 0) {
                    bubbleText += "\n";
                }

                bubbleText += effects[i].EffectDescLocalised;
            }

            // Follow data is passed only when OverrideFollowDatas is set; otherwise the pool
            // receives null.
            TPSingleton<PoolLinker>.Instance.GenericBubblePool.ShowBubble(bubbleText, OverrideFollowDatas ? FollowDatas : null);
        }

        private void ShowSatisfiedBubble() {
            if (Need == null || Need.Need.SatisfiedEffects == null) return;
            ShowBubbleEffects(Need.Need.SatisfiedEffects);
        }

        private void ShowUnsatisfiedBubble() {
            if (Need == null || Need.Need.UnsatisfiedEffects == null) return;
            ShowBubbleEffects(Need.Need.UnsatisfiedEffects);
        }
    }
}
