/*
 * Base class for a single couple event effect. It holds an optional set of sentence keys for
 * history lines, and derives a description key from the concrete type's name. Subclasses call the
 * base TriggerEffect to pick which sentence key GetLocaKey will return, then use that key in the
 * same trigger.
 */
using System;
using Framework;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Couple.CoupleEvent
{
    [System.Serializable]
    public abstract class CoupleEventEffect
    {
        [SerializeField] private string[] sentenceLocaKeys;

        /// <summary>
        /// Stays 0 until the first trigger that has keys. Before that, GetLocaKey returns the first
        /// key.
        /// </summary>
        private int randomKeyIndex;

        public abstract string EffectDescriptionLoca { get; }

        public virtual bool HasLocaKeys => this.sentenceLocaKeys != null && this.sentenceLocaKeys.Length != 0;

        /// <summary>
        /// For example, DecreaseAffectionCoupleEffect gives
        /// "CoupleEvent_Effect_Description_DecreaseAffectionCoupleEffect".
        /// </summary>
        protected string EffectDescriptionKey => "CoupleEvent_Effect_Description_" + this.GetType().Name;

        public virtual string GetLocaKey()
        {
            if (this.sentenceLocaKeys == null || this.sentenceLocaKeys.Length == 0)
            {
                return string.Empty;
            }
            return this.sentenceLocaKeys[this.randomKeyIndex];
        }

        public virtual void TriggerEffect(MarriedCouple marriedCouple)
        {
            if (HasLocaKeys)
            {
                // The maximum is exclusive, so with 3 keys the index is 0, 1 or 2.
                this.randomKeyIndex = UnityEngine.Random.Range(0, this.sentenceLocaKeys.Length);
            }
        }
    }
}
