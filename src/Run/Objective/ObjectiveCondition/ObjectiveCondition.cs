/*
 * Base for every objective condition. Subclasses supply the check and event hookup; this class
 * guards subscription, turns updates into met and updated events, and saves the met flag.
 * AddListeners and RemoveListeners run RegisterEvents and UnregisterEvents at most once each in
 * turn. UpdateConditionProgress is the single path by which a check can set IsConditionMet, except
 * ForceConditionMet and Deserialize.
 */
namespace Kingdom.Run.Objective.ObjectiveCondition
{
	using Framework.Save;
	using Kingdom.Run.TrackedData;
	using System;
	using TPLib;
	using UnityEngine;
	using Kingdom.Application.Generic;
	using TPLib.Localization;

	public abstract class ObjectiveCondition : ISerializable
	{
		public class ObjectiveConditionSerialized : ISerializedData
		{
			public bool IsConditionMet { get; set; }
		}

		/// <summary>
		/// Both events start with an empty handler, so invoking them works even with no
		/// subscribers.
		/// </summary>
		public event Action OnConditionMet = () => { };
		public event Action OnConditionUpdated = () => { };

		/// <summary>
		/// False when the tracked-data manager is absent or has no objectives owner; otherwise it
		/// follows the owner's CanUpdateObjectives flag.
		/// </summary>
		public virtual bool CanUpdateCondition => !TPSingleton<TrackedDataManager>.Exist() || TPSingleton<TrackedDataManager>.Instance.ObjectivesOwner == null ? false : TPSingleton<TrackedDataManager>.Instance.ObjectivesOwner.CanUpdateObjectives;

		public bool IsConditionMet { get; protected set; }
		public int ConditionIndex { get; set; }
		/// <summary>
		/// For example, ConditionIndex 2 and an objective id of X give the key
		/// Objective_Condition_2_X.
		/// </summary>
		public string DescriptionLocaKey => $"Objective_Condition_{ConditionIndex}_{LinkedObjective.Id}";
		public bool HasActiveConditionListeners { get; protected set; }
		public virtual bool HasProgressValue => false;
		public IObjectiveConditionContainer LinkedObjective { get; set; }
		public virtual float ProgressCurrentValue => 1;
		public virtual float ProgressMaxValue => 1;

		public virtual void Init()
		{
			// CheckOnRestart unsubscribes itself and removes the event listeners, so a scene
			// restart detaches this condition from game events.
			TPSingleton<SceneLoader>.Instance.OnRestart += CheckOnRestart;
			IsConditionMet = false;
		}

		public void AddListeners()
		{
			// Stops a second call from subscribing the handlers twice.
			if (HasActiveConditionListeners) return;

			RegisterEvents();
			HasActiveConditionListeners = true;
		}

		public void RemoveListeners()
		{
			if (!HasActiveConditionListeners) return;

			UnregisterEvents();
			HasActiveConditionListeners = false;
		}

		protected abstract bool CheckConditionMet();
		protected abstract void RegisterEvents();
		protected abstract void UnregisterEvents();

		public virtual string GetLocalizedDescription()
		{
			// Conditions that report progress get ProgressMaxValue formatted into the localized
			// text.
			return HasProgressValue == false
				? Localizer.Get(DescriptionLocaKey)
				: Localizer.Format(DescriptionLocaKey, ProgressMaxValue);
		}

		protected void TriggerOnConditionMet()
		{
			OnConditionMet?.Invoke();
		}

		protected void TriggerOnConditionUpdated()
		{
			OnConditionUpdated?.Invoke();
		}

		protected void UpdateConditionProgress()
		{
			// While updates are blocked, events still reach subclasses but do not change
			// IsConditionMet; once met, the result never reverts here.
			if (!CanUpdateCondition || IsConditionMet) return;

			IsConditionMet = CheckConditionMet();

			// The met event fires before the updated event, and updated fires on every check, met
			// or not.
			if (IsConditionMet) TriggerOnConditionMet();
			TriggerOnConditionUpdated();
		}

		private void CheckOnRestart()
		{
			TPSingleton<SceneLoader>.Instance.OnRestart -= CheckOnRestart;
			RemoveListeners();
		}

		/// <summary>
		/// Skips CanUpdateCondition and CheckConditionMet, and fires both events only on the first
		/// transition to met.
		/// </summary>
		public void ForceConditionMet()
		{
			if(IsConditionMet == false)
			{
				IsConditionMet = true;

				TriggerOnConditionMet();
				TriggerOnConditionUpdated();
			}
		}

		public virtual ISerializedData Serialize()
		{
			return new ObjectiveConditionSerialized()
			{
				IsConditionMet = IsConditionMet
			};
		}

		/// <summary>
		/// Only the met flag is restored; subclasses override this to restore their counters as
		/// well.
		/// </summary>
		public virtual void Deserialize(ISerializedData serializedData)
		{
			if(serializedData is ObjectiveConditionSerialized data)
			{
				IsConditionMet = data.IsConditionMet;
			}
		}
	}
}
