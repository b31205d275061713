/*
 * Base class for serializable trait effects. EnableEffect either triggers once, for instant
 * effects, or schedules a periodic trigger on TimeManager day events while the villager is in
 * town. DisableEffect undoes this by unsubscribing, or through DisableInstantEffect where the
 * subclass allows it. IsEffectActive keeps both calls from repeating, RemainingDays is the only
 * state saved, and GetResourceProduction annualizes a per-period amount for resource bookkeeping.
 */
using System;
using Framework.Save;
using Kingdom.Application.RunSettings;
using Kingdom.Run.Resource;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Villager.Trait.TraitEffect
{
    [Serializable]
    public abstract class TraitEffect : Framework.Save.ISerializable, IResourceProducer
    {
        public virtual int DaysPeriod => daysPeriod;

        public abstract string Id { get; }
        
        /// <summary>
        /// Subclasses build their localized text from this key, so the key for Id "UseResource" is
        /// "Trait_Tooltip_EffectDesc_UseResource".
        /// </summary>
        public virtual string EffectDescLocaKey => "Trait_Tooltip_EffectDesc_" + Id;

        public virtual string EffectDescLocalised
        {
            get
            {
                // Instant effects add nothing. Periodic ones add a space and a duration text
                // holding daysPeriod, which subclasses append to their own text.
                string stringWhenNotInstantEffect = instant
                        ? string.Empty
                        : " " + Localizer.Format("Trait_Tooltip_EffectDuration", "<style=\"Number\">" + daysPeriod + "</style>");
                return stringWhenNotInstantEffect ?? "";
            }
        }
        

        public virtual string FullEffectDescLocalised
        {
            // The styled value comes after the description, so effects with an empty StylizedValue
            // show an empty styled tag.
            get { return EffectDescLocalised + " <style=\"Number\">" + StylizedValue + "</style>";  }
        }

        public virtual string StylizedValue => string.Empty;

        /// <summary>
        /// Reports the serialized flag or the subclass override. EnableEffect and DisableEffect
        /// read the serialized instant field itself.
        /// </summary>
        public bool Instant => instant || ForceInstant;

        public virtual bool IsDatingRelated => false;

        public virtual bool IsStackable => true;
        
        public Trait Trait { get; set; }
        public UniqueIdentifier UniqueId { get; set; }
        
        protected virtual bool ForceInstant => false;

        /// <summary>
        /// Counts down the days to the next periodic trigger; ResetPeriod adds to it rather than
        /// overwriting it.
        /// </summary>
        protected int RemainingDays { get; set; }
        /// <summary>
        /// Not saved by Serialize. It makes a second EnableEffect or DisableEffect a no-op.
        /// </summary>
        protected bool IsEffectActive { get; set; }
        
        [SerializeField]
        private bool instant = true;

        [SerializeField, Range(0, 10000)]
        private int daysPeriod = 100;

        /// <summary>
        /// Copies only the base settings; each override must receive an instance of its own type.
        /// </summary>
        public virtual void Copy(TraitEffect traitEffectToCopy)
        {
            instant = traitEffectToCopy.instant;
            daysPeriod = traitEffectToCopy.daysPeriod;
        }

        public void CreateUniqueIdentifier(int index)
        {
            // Needs Trait and its owner's Villager to be set already, since the id combines the
            // villager id, the trait id and the index.
            UniqueId = new UniqueIdentifier("Trait", index, Trait.TraitsOwner.Villager.Id, Trait.Id);
        }

        public virtual void DisableEffect()
        {
            // Skipping an inactive effect prevents a second unsubscription or a double
            // DisableInstantEffect.
            if (!IsEffectActive)
            {
                return;
            }
            
            // Periodic effects just stop listening to day events; nothing they already triggered
            // is reverted.
            if (!instant)
            {
                StopChecking();
                IsEffectActive = false;
            }
            else if(CanDisableInstantEffect)
            {
                // When CanDisableInstantEffect is false, IsEffectActive stays true, so a later
                // EnableEffect will not trigger the effect again.
                DisableInstantEffect();
                IsEffectActive = false;
            }
        }

        public virtual void EnableEffect()
        {
            // Prevents double triggering or double subscription to day events.
            if (IsEffectActive)
            {
                return;
            }
            
            if (!instant)
            {
                // Adds daysPeriod to any RemainingDays restored by Deserialize, so a loaded
                // countdown of 30 with a period of 100 becomes 130.
                ResetPeriod();
                StartChecking();
            }
            else
            {
                TriggerEffect();
            }

            // Set even when StartChecking did not subscribe because the villager was out of town.
            IsEffectActive = true;
        }

        /// <summary>
        /// Converts an amount per DaysPeriod into an amount per year, rounded up: -2 every 100 days
        /// becomes CeilToInt(-0.02 * YearDuration). Because of the ceiling, small negative results
        /// can round to 0.
        /// </summary>
        public int GetResourceProduction(int baseVal)
        {
            // int.MinValue is passed through untouched, since scaling it would lose its meaning as
            // a special value.
            if (baseVal == int.MinValue)
            {
                return baseVal;
            }

            return Mathf.CeilToInt(baseVal / (float)DaysPeriod * TimeManager.Constants.YearDuration);
        }

        public virtual void Init()
        {
            
        }

        public abstract TraitEffect CreateInstance();
        public abstract void TriggerEffect();
        protected abstract bool CanDisableInstantEffect { get; }
        
        protected virtual void DisableInstantEffect()
        {
            
        }

        protected virtual void CheckTriggerToday(int daysPassed)
        {
            // Several days can pass in one call, so the countdown can go below zero.
            RemainingDays -= daysPassed;
            // A single call triggers at most once: with 3 days remaining, 5 days passed and a
            // period of 100, it reaches -2, triggers, and becomes 98.
            if (RemainingDays <= 0)
            {
                TriggerEffect();
                ResetPeriod();
            }
        }
        
        protected void StartChecking()
        {
            // Only periodic effects of villagers in town listen to day events; an effect enabled
            // elsewhere never counts down.
            if (!instant && Trait.TraitsOwner.Villager.IsInTown)
            {
                TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed += CheckTriggerToday;
            }
        }
        
        protected void StopChecking()
        {
            // Runs unconditionally, because removing a handler that was never added is harmless
            // for a C# event.
            TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= CheckTriggerToday;
        }
        
        private void ResetPeriod()
        {
            RemainingDays += daysPeriod;
        }

        public virtual void Deserialize(ISerializedData serializedData)
        {
            // The data must be a TraitEffectSerialized; any other type leaves the cast null, and
            // reading from it throws.
            var serialized = serializedData as TraitEffectSerialized;
            RemainingDays = serialized.RemainingDays;
        }

        public virtual ISerializedData Serialize()
        {
            // Only the countdown is saved; instant and daysPeriod come from Copy instead.
            return new TraitEffectSerialized()
            {
                    RemainingDays = RemainingDays
            };
        }

        public class TraitEffectSerialized: ISerializedData
        {
            public int RemainingDays { get; set; }
        }
    }
}
