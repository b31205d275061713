/*
 * Keeps a married couple's history as localized lines and drives a day countdown to the next
 * couple event. Init seeds the countdown, records a start line and subscribes to the time
 * manager's days-passed event. Each tick lowers the countdown, and at zero or below a random roll
 * chooses an event from the history settings, applies it, and rearms the countdown. StopCheck
 * removes the subscription and also runs on scene restart. Serialization saves the lines and the
 * remaining days.
 */
using System;
using System.Collections.Generic;
using Framework.Save;
using Kingdom.Application.Formula;
using Kingdom.Application.Generic;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using ParameterizedLocalizationLine = TPLib.Localization.Localizer.ParameterizedLocalizationLine;

namespace Kingdom.Run.Couple
{
	/// <summary>
	/// Object that stores couple relation and the events that happened to the couple.
	/// </summary>
	public class CoupleHistory : ISerializable
	{

		#region Event

		/// <summary>
		/// Raised after the chosen event has been applied to the couple.
		/// </summary>
		public event Action OnEventTriggered = delegate { };

		/// <summary>
		/// Only AddHistoryLine raises this; Reset and Deserialize change the list silently.
		/// </summary>
		public event Action OnHistoryChanged = delegate { };
        
		/// <summary>
		/// Sent after every counted tick, with the remaining days after any rearm.
		/// </summary>
		public event Action<int> OnNextEventTimeChanged = delegate { };
		#endregion
		#region Properties

		/// <summary>
		/// The list of all localization lines.
		/// </summary>
		public List<ParameterizedLocalizationLine> HistoryLocaKeys { get; private set; } = new List<ParameterizedLocalizationLine>();

		public MarriedCouple LinkedCouple { get; private set; }
		#endregion
		#region Constructor

		/// <summary>
		/// Create a new instance of CoupleHistory.
		/// Should only be done by a marriedCouple
		/// </summary>
		/// <param name="linkedCouple"></param>
		public CoupleHistory(MarriedCouple linkedCouple)
		{
			// No subscriptions happen here, so nothing progresses until Init or StartCheck is
			// called.
			LinkedCouple = linkedCouple;
		}
		#endregion

		/// <summary>
		/// Add an entry into the couple history
		/// </summary>
		/// <param name="newEventLine"></param>
		public void AddHistoryLine(ParameterizedLocalizationLine newEventLine)
		{
			HistoryLocaKeys.Add(newEventLine);
			OnHistoryChanged.Invoke();
		}

		/// <summary>
		/// Prepare the CoupleHistory and start the clock
		/// </summary>
		public void Init()
		{
			// The delay is added, not assigned. A counter at 0 becomes exactly the delay, but one
			// restored at 3 with a delay of 10 becomes 13.
			ResetRemainingTime();

			// Both Owner and Partner must be set, because their first names are read directly.
			AddHistoryLine(new ParameterizedLocalizationLine("CoupleEvent_Start",
				LinkedCouple.Owner.Identity.FirstName, LinkedCouple.Partner.Identity.FirstName));
			StartCheck();
		}

		/// <summary>
		/// Wipes the history, and stop the clock.
		/// </summary>
		public void Reset()
		{
			HistoryLocaKeys.Clear();
			// The countdown is not zeroed here, so a later Init adds the delay on top of what is
			// left.
			StopCheck();
		}

		/// <summary>
		/// Start the timer for the events
		/// </summary>
		public void StartCheck()
		{
			// The restart hook lets the subscription end even if StopCheck is never called
			// explicitly.
			TPSingleton<SceneLoader>.Instance.OnRestart += StopCheck;
			if (TPSingleton<TimeManager>.Exist())
			{
				// Each call adds one more subscription, so two calls without a StopCheck would
				// count every day twice.
				TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed += RefreshEventProgression;
			}
		}

		/// <summary>
		/// End the timer for the couple events.
		/// (required to prevent forever lasting event)
		/// </summary>
		public void StopCheck()
		{
			// Removing a handler that is not subscribed does nothing, so repeated calls have no
			// effect.
			TPSingleton<SceneLoader>.Instance.OnRestart -= StopCheck;
			if (TPSingleton<TimeManager>.Exist())
			{
				TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= RefreshEventProgression;
			}
		}

		#region Event Triggering

		private void RefreshEventProgression(int daysPassed)
		{
			// While the couple is incomplete the countdown stays frozen and no notification is
			// sent.
			if(LinkedCouple?.Owner == null || LinkedCouple.Partner == null)
			{
				return;
			}

			// A tick can cover several days, so the counter can go negative.
			nextEventRemainingTime -= daysPassed;
			if (nextEventRemainingTime <= 0)
			{
				// Only one event fires per tick, even when the overshoot is larger than the delay.
				TriggerEvent();
				// The overshoot carries over. With 2 days left, 5 passed and a delay of 10, the
				// counter goes 2 → -3 → 7.
				ResetRemainingTime();
			}

			OnNextEventTimeChanged.Invoke(nextEventRemainingTime);
		}

		private void ResetRemainingTime()
		{
			nextEventRemainingTime += TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.CoupleEventDelay;
		}

		private void TriggerEvent()
		{
			float random = UnityEngine.Random.value;
			
			CoupleEvent.CoupleEvent eventToTrigger = null;
			// Critical fail is tested first, so if the two critical thresholds overlap, the fail
			// event wins.
			if(random <= TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.CriticalFailMaximumValue)
			{
				eventToTrigger = TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.CriticalFailCoupleEvent;
			}
			else if(random >= TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.CriticalSuccessMinimumValue)
			{
				eventToTrigger = TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.CriticalSuccessCoupleEvent;
			}
			else
			{
				// The formula expression belongs to the shared settings, so it is prepared with
				// this couple immediately before its Value is read.
				FormulaManager.FindCoupleData(
					TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.CoupleEventReferenceFormula
						.Expression, LinkedCouple);
				float successChance =
					(float) (TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.CoupleEventReferenceFormula
						.Expression.Value);

				// The same roll is reused: a formula of 0.6 against a roll of 0.45 gives a
				// positive event. A second, independent roll then picks the high or normal
				// variant.
				if (successChance >= random)
				{
					eventToTrigger = UnityEngine.Random.value <=
					                 TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.PositiveHighChances
						? TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.PositiveHighCoupleEvent
						: TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.PositiveCoupleEvent;
				}
				else
				{
					eventToTrigger = UnityEngine.Random.value <=
					                 TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.NegativeHighChances
						? TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.NegativeHighCoupleEvent
						: TPSingleton<TownManager>.Instance.DatingOwner.CoupleHistorySettings.NegativeCoupleEvent;
				}
			}
			eventToTrigger.TriggerEvent(LinkedCouple);
			OnEventTriggered.Invoke();
        }
        #endregion
        #region Serialization

        public void Deserialize(ISerializedData serializedData)
        {
	        // If the data is of another type, history becomes null and the next line throws.
	        CoupleHistorySerialized history = serializedData as CoupleHistorySerialized;

	        // The saved list is adopted by reference, and no event or subscription follows.
	        HistoryLocaKeys = history.History;
	        nextEventRemainingTime = history.RemainingTime;
        }

        public ISerializedData Serialize()
        {
	        // The live list is handed out, so later additions or a Reset also change this
	        // serialized object.
	        return new CoupleHistorySerialized()
	        {
		        History = this.HistoryLocaKeys,
		        RemainingTime = this.nextEventRemainingTime,
	        };
        }

		public class CoupleHistorySerialized : ISerializedData
		{
			public List<ParameterizedLocalizationLine> History { get; set; }
			public int RemainingTime { get; set; }
		}
		#endregion

		/// <summary>
		/// Days until the next event. It starts at 0.
		/// </summary>
		private int nextEventRemainingTime;
	}
}
