/*
 * Holds a designer-configured list of couple effects. It can fire all of them on one couple and
 * join their localized descriptions for display. Triggering and describing both walk the array in
 * its stored order.
 */
using System;
using System.Linq;
using System.Text;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Sirenix.Utilities;
using UnityEngine;

namespace Kingdom.Run.Couple.CoupleEvent
{
    [System.Serializable]
    public class CoupleEvent
    {
        /// <summary>
        /// SerializeReference lets the array hold instances of different CoupleEventEffect
        /// subclasses, each keeping its own fields.
        /// </summary>
        [SerializeField] [SerializeReference] private CoupleEventEffect[] eventEffects;

        /// <summary>
        /// The builder is reused across reads of EffectsDescriptionLoca instead of being allocated
        /// each time.
        /// </summary>
        private StringBuilder effectsDesc;

        public CoupleEventEffect[] EventEffects => this.eventEffects;

        public string EffectsDescriptionLoca
        {
            get
            {
                if (this.eventEffects.IsNullOrEmpty())
                {
                    return string.Empty;
                }

                // The result is stored back so later reads reuse the same builder.
                this.effectsDesc = this.effectsDesc.NewOrClear();
                this.effectsDesc.Append(this.eventEffects[0].EffectDescriptionLoca);

                // Descriptions are joined with newlines and no trailing one, so effects A, B and C
                // give "A\nB\nC".
                for (var i = 1; i < this.eventEffects.Length; i++)
                {
                    this.effectsDesc.Append("\n" + this.eventEffects[i].EffectDescriptionLoca);
                }

                return this.effectsDesc.ToString();
            }
        }

        /// <summary>
        /// Effects run in array order. Nothing runs if the array is null, or if the couple, its
        /// owner or its partner is null.
        /// </summary>
        public virtual void TriggerEvent(MarriedCouple marriedCouple)
        {
            if (this.eventEffects != null)
            {
                if (marriedCouple?.Owner != null && marriedCouple.Partner != null)
                {
                    for (var i = 0; i < this.eventEffects.Length; i++)
                    {
                        this.eventEffects[i].TriggerEffect(marriedCouple);
                    }
                }
            }
        }
    }
}
