/*
 * Defines a game objective asset that watches a set of conditions, pays a prestige reward once
 * they are all met, and can be shown as a notification. Init must run first: it resets the flags,
 * links the conditions back to this objective, loads their saved state and subscribes to the scene
 * restart. CheckObjectiveCompleted does the completion work once: it drops the condition
 * listeners, grants the reward, fires OnCompletedChanged and tells the owning ObjectivesOwner.
 * Serialize and Deserialize save and restore the completion and display flags together with the
 * condition state, matched by id.
 */
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Notification;
using Kingdom.Run.Objective.ObjectiveCondition;
using Kingdom.Run.TrackedData;
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using System;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Objective
{
    [CreateAssetMenu(fileName = "Objective 01", menuName = "Kingdom/Objective/New Objective", order = 0)]
    public class Objective : SerializedScriptableObject, ISerializable, INotificationContent, IObjectiveConditionContainer
    {
        /// <summary>
        /// Key of the objective. It builds the localization key and is used to match saved data in
        /// Deserialize.
        /// </summary>
        [SerializeField]
        private string id = string.Empty;
        [SerializeField]
        private ObjectiveConditions objectiveConditions = new ObjectiveConditions();
        /// <summary>
        /// Gives the prestige amount paid on completion.
        /// </summary>
        [SerializeField]
        private ObjectiveDifficulty difficulty;
        [SerializeField]
        private Sprite spriteIconNotCompleted;
        [SerializeField]
        private Sprite spriteIconCompleted;

        /// <summary>
        /// Starts with an empty handler, so invoking it with no subscribers does nothing.
        /// </summary>
        public event Action<Objective> OnCompletedChanged = _ => { };

        #region Getters / Setters

        public string Id => this.id;
        public ObjectiveCondition.ObjectiveCondition[] Conditions => objectiveConditions?.Conditions;
        public ObjectiveDifficulty Difficulty => this.difficulty;
        /// <summary>
        /// For example, id "Harvest" gives the key "Objective_Name_Harvest".
        /// </summary>
        public string NameLocaKey => "Objective_Name_" + id;
        public Sprite SpriteIconNotCompleted => this.spriteIconNotCompleted;
        public Sprite SpriteIconCompleted => this.spriteIconCompleted;
        /// <summary>
        /// Null when Owner is set to any type other than ObjectivesOwner, because of the as cast.
        /// </summary>
        public ObjectivesOwner ObjectivesOwner => Owner as ObjectivesOwner;
        public Framework.Owner Owner { get; set; }
        public bool IsCompleted { get; protected set; }
        public bool HasBeenDisplayed { get; protected set; }

        #endregion

        #region Init Methods

        public void Init(ISerializedData serializedData)
        {
            // CheckOnRestart removes this handler again, so each Init pairs with at most one
            // restart cleanup.
            TPSingleton<SceneLoader>.Instance.OnRestart += this.CheckOnRestart;
            IsCompleted = false;
            HasBeenDisplayed = false;
            // The back link is set before the conditions are initialised, so they can reach this
            // objective while loading.
            objectiveConditions.LinkedObjective = this;
            this.objectiveConditions.Init(serializedData);
        }        

        public void CheckObjectiveCompleted()
        {
            // Stops a second call from paying the prestige reward again.
            if (IsCompleted)
            {
                return;
            }
            if (!objectiveConditions.AreConditionsMet())
            {
                return;
            }
            // Listeners are removed before the flag is set. Once completed, condition changes no
            // longer reach this objective.
            this.RemoveConditionsListeners();

            IsCompleted = true;
            // The reward goes into the town's resources, under the prestige resource id that
            // ObjectivesOwner exposes, in the amount set by the difficulty.
            TPSingleton<TownManager>.Instance.ResourcesOwner.IncreaseResource(TPSingleton<TrackedDataManager>.Instance.ObjectivesOwner.PrestigeResource.Id, Difficulty.PrestigeAmountReward);
            TPSingleton<TrackedDataManager>.Instance.ObjectivesOwner.Log("objective " + this.id + " has been completed !", TPLib.Log.CLogLevel.Verbose, false, false);
            this.OnCompletedChanged?.Invoke(this);
            this.ObjectivesOwner.TriggerOnObjectiveCompleted(this);
        }

        public void RemoveConditionsListeners()
        {
            if (this.objectiveConditions == null)
            {
                return;
            }
            objectiveConditions.RemoveConditionsListeners();
        }

        public void SetObjectiveDisplayed()
        {
            if (HasBeenDisplayed)
            {
                return;
            }           
            HasBeenDisplayed = true;
        }

        private void CheckOnRestart()
        {
            TPSingleton<SceneLoader>.Instance.OnRestart -= this.CheckOnRestart;
            this.RemoveConditionsListeners();
        }

        /// <summary>
        /// Only forwards to the conditions. IsCompleted is not set here, and nothing happens once
        /// the objective is already completed.
        /// </summary>
        public void ForceSetObjectiveCompleted()
        {
            if (!IsCompleted)
            {
                this.objectiveConditions.ForceConditionsMet();
            }
        }
        #endregion

        #region Notification

        public string GetTitleLocalized()
        {
            return Localizer.Get(this.NameLocaKey);
        }

        public string GetDescriptionLocalized()
        {
            // Only an objective with exactly one condition shows that condition's text. With none
            // or several conditions the description is empty.
            if (Conditions != null && Conditions.Length == 1)
            {
                return Conditions[0].GetLocalizedDescription();
            }
            return string.Empty;
        }

        public Sprite GetIcon()
        {
            // Always returns the not-completed sprite, whatever the completion state.
            return this.SpriteIconNotCompleted;
        }

        public void OnNotificationOpened()
        {
            this.SetObjectiveDisplayed();
        }

        public void OnNotificationClosed()
        {
            
        }

        /// <summary>
        /// The second check is separate so that scrolling also happens when the popup was already
        /// open and could not be opened again.
        /// </summary>
        public void OnNotificationClicked()
        {
            if (TPSingleton<UILinker>.Instance.ObjectivePopup.CanOpenPopup())
            {
                TPSingleton<UILinker>.Instance.ObjectivePopup.Open();
                TPSingleton<UILinker>.Instance.ObjectivePopup.Refresh();
            }
            if (TPSingleton<UILinker>.Instance.ObjectivePopup.IsOpened)
            {
                TPSingleton<UILinker>.Instance.ObjectivePopup.ObjectivesPanel.ScrollToObjective(Id);
            }
        }
        #endregion

        #region Serializing Methods

        public virtual ISerializedData Serialize()
        {
            ObjectiveSerialized serializedData = new ObjectiveSerialized
            {
                Id = this.Id,
                IsCompleted = this.IsCompleted,
                HasBeenDisplayed = this.HasBeenDisplayed,
                ObjectiveConditionsSerialized = this.objectiveConditions.Serialize() as ObjectiveConditions.ObjectiveConditionsSerialized
            };
            return serializedData;
        }
        public virtual void Deserialize(ISerializedData serializedData)
        {
            // Data of another type, or data saved for another objective id, is ignored and leaves
            // the current state unchanged.
            if (serializedData is ObjectiveSerialized objectiveSerialized
                && objectiveSerialized.Id == this.Id)
            {
                // Restoring the flag does not run the completion path, so no reward or event fires
                // on load.
                this.IsCompleted = objectiveSerialized.IsCompleted;
                this.HasBeenDisplayed = objectiveSerialized.HasBeenDisplayed;
                if (objectiveSerialized.ObjectiveConditionsSerialized != null)
                {
                    this.objectiveConditions.Deserialize(objectiveSerialized.ObjectiveConditionsSerialized);
                }
            }
        }

        #endregion

        #region Classes

        public class ObjectiveSerialized : ISerializedData
        {
            public string Id { get; set; }
            public bool IsCompleted { get; set; }
            public bool HasBeenDisplayed { get; set; }
            public ObjectiveConditions.ObjectiveConditionsSerialized ObjectiveConditionsSerialized { get; set; }
        }
        #endregion
    }
}
