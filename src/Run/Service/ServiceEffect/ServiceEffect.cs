/*
 * Base for effects attached to a service step, fired either at once or every daysPeriod days.
 * EnableEffect triggers instant effects directly. Periodic effects start a countdown and subscribe
 * to the day-passing and restart events, and CancelEffect removes those subscriptions again.
 * CheckTriggerToday subtracts the days passed and fires once whenever the countdown reaches zero.
 */
using System;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Timing;
using Newtonsoft.Json;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Service.ServiceEffect
{
    [Serializable]
    public abstract class ServiceEffect : ISerializable
    {
        #region Fields

        [Range(0, 10000)] [SerializeField] private int daysPeriod = 100;
        [SerializeField] private bool instant;

        #endregion

        #region Properties

        public abstract string DescriptionLoca { get; }
        public int DaysPeriod => daysPeriod;
        /// <summary>
        /// Built from the runtime type, giving
        /// Service_Effect_Description_RandomAddTraitServiceEffect for that effect, which is the
        /// same key ServiceStep builds for its tooltip.
        /// </summary>
        protected string DescriptionKey => "Service_Effect_Description_" + GetType().Name;
        protected int RemainingDays { get; set; }

        #endregion

        public abstract ServiceEffect CreateInstance();

        public virtual void CancelEffect()
        {
            if (!instant)
            {
                // Restart also calls this method, so a periodic effect detaches itself when the
                // scene restarts.
                TPSingleton<SceneLoader>.Instance.OnRestart -= CancelEffect;
                TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= CheckTriggerToday;
            }
        }
        
        public virtual void Copy(ServiceEffect effectToCopy)
        {
            instant = effectToCopy.instant;
            daysPeriod = effectToCopy.daysPeriod;
        }

        public virtual void EnableEffect()
        {
            if (instant)
                TriggerEffect();
            else
            {
                ResetPeriod();
                TPSingleton<SceneLoader>.Instance.OnRestart += CancelEffect;
                TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed += CheckTriggerToday;
            }
        }

        protected virtual void CheckTriggerToday(int daysPassed)
        {
            RemainingDays -= daysPassed;

            // Fires at most once per notification. With a period of 100, 2 days left and 5 days
            // passing, RemainingDays reaches -3, the effect fires, and the countdown becomes 97.
            if (RemainingDays <= 0)
            {
                TriggerEffect();
                ResetPeriod();
            }
        }

        private void ResetPeriod()
        {
            // Adds rather than assigns, so any overshoot carries over. With a period of 0 the
            // countdown stays at or below zero, and the effect fires on every notification.
            RemainingDays += daysPeriod;
        }

        public abstract void Init();

        public abstract void TriggerEffect();

        #region Save

        public abstract class ServiceEffectSerialized : ISerializedData
        {
            #region Properties

            public int RemainingDays { get; set; }

            #endregion
        }

        public virtual void Deserialize(ISerializedData serializedData)
        {
            ServiceEffectSerialized serviceEffectSerialized = serializedData as ServiceEffectSerialized;

            // Only the countdown is restored; the period and the instant flag come from the
            // template.
            RemainingDays = serviceEffectSerialized.RemainingDays;
        }

        public abstract ISerializedData Serialize();

        #endregion
    }
}
