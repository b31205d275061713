/*
 * Owns the run's objectives and the prestige they award. Init links each objective to this owner
 * and initializes it. Objective updates stay disabled until the scene loader reports a run start.
 * TriggerOnObjectiveCompleted adds the reward, notifies or marks the objective as displayed, and
 * raises OnObjectiveCompleted for listeners such as the popup panel. Serialize and Deserialize
 * save and restore objectives by id, and a dev-console command can force an objective to complete.
 */
using System.Linq;
using Framework;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Notification;
using Kingdom.Run.Resource;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Objective
{
    [CreateAssetMenu(fileName = "Objectives Owner 01", menuName = "Kingdom/Objective/New ObjectivesOwner", order = 0)]
    public class ObjectivesOwner : Owner, ISerializable
    {
        // Datas
        [SerializeField] private Objective[] objectives = default;
        [SerializeField] private Resource.Resource prestigeResource;
        [SerializeField] private NotificationType objectiveNotificationType;

        // Properties
        public bool CanUpdateObjectives { get; protected set; }
        public int TotalPrestigeEarned { get; protected set; }
        public Objective[] Objectives => objectives;
        public Resource.Resource PrestigeResource => prestigeResource;

        // Events
        public event System.Action<Objective> OnObjectiveCompleted = delegate {};
        
        /// <summary>
        /// Guards the scene loader and save manager subscriptions in Init so repeated Init calls do
        /// not add them twice.
        /// </summary>
        protected bool hasBeenInitialized = false;
        
        #region Init / Destroy / Core
        public override void Copy(Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);
            
            ObjectivesOwner objectivesOwnerToCopy = ownerToCopy as ObjectivesOwner;
            // Appending the instance id gives each copy a distinct asset name.
            name = objectivesOwnerToCopy!.name + GetInstanceID();

            // Array assignment copies the reference, so the copy and the source share the same
            // Objective instances.
            objectives = objectivesOwnerToCopy.objectives;
            prestigeResource = objectivesOwnerToCopy.prestigeResource;
            objectiveNotificationType = objectivesOwnerToCopy.objectiveNotificationType;
        }

        public override void Init(ISerializedData serializedData = null)
        {
            base.Init(serializedData);

            // Both values are reset on every Init, including when the owner is re-initialized.
            CanUpdateObjectives = false;
            TotalPrestigeEarned = 0;

            for (int i = 0; i < objectives.Length; i++)
            {
                objectives[i].Owner = this;
                objectives[i].Init(serializedData);
            }

            //  Objectives should be updatable only when we are on a game
            if (TPSingleton<SceneLoader>.Exist() && !hasBeenInitialized)
            {
                // Objectives can update only after a run starts, since CanUpdateObjectives stays
                // false until EnableObjectivesUpdate runs.
                TPSingleton<SceneLoader>.Instance.OnRunStarted += EnableObjectivesUpdate;
            }
            if (TPSingleton<Application.Save.SaveManager>.Exist() && !hasBeenInitialized)
            {
                // Before save-and-quit, completed objectives whose notification was never shown
                // are marked as displayed, so they are not shown again later.
                TPSingleton<Application.Save.SaveManager>.Instance.OnBeforeSaveAndQuit += SetAllObjectivesDisplayed;
            }

            hasBeenInitialized = true;
        }

        public Objective GetObjectiveById(string id)
        {
            return System.Array.Find(objectives, anObjective => anObjective.Id == id);
        }

        public void RemoveListeners()
        {
            RemoveEnableObjectivesUpdateListener();

            for (int i = 0; i < objectives.Length; i++)
            {
                objectives[i]?.RemoveConditionsListeners();
            }

            if (TPSingleton<Application.Save.SaveManager>.Exist())
            {
                TPSingleton<Application.Save.SaveManager>.Instance.OnBeforeSaveAndQuit -= SetAllObjectivesDisplayed;
            }
        }
        
        public void TriggerOnObjectiveCompleted(Objective completedObjective)
        {
            // Prestige accumulates per completion. For example, rewards of 10 and 25 give a total
            // of 35.
            TotalPrestigeEarned += completedObjective.Difficulty.PrestigeAmountReward;

            // With notifications off, the objective is marked displayed right away, because no
            // notification will ever do it.
            if (Notification.Notification.AreNotificationEnabled)
            {
                TPSingleton<UILinker>.Instance.NotificationsLinker.Display(completedObjective, objectiveNotificationType);
            }
            else
            {
                completedObjective.SetObjectiveDisplayed();
            }
            
            // The event starts with an empty delegate, so it can be invoked with no null check
            // even with no subscribers.
            OnObjectiveCompleted(completedObjective);
        }

        protected void EnableObjectivesUpdate()
        {
            CanUpdateObjectives = true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            RemoveListeners();
        }

        protected void SetAllObjectivesDisplayed()
        {
            for (int i = 0; i < objectives.Length; i++)
            {
                if (objectives[i].IsCompleted && !objectives[i].HasBeenDisplayed)
                {
                    objectives[i].SetObjectiveDisplayed();
                }
            }
        }
        
        private void RemoveEnableObjectivesUpdateListener()
        {
            if (TPSingleton<SceneLoader>.Exist())
            {
                TPSingleton<SceneLoader>.Instance.OnRunStarted -= EnableObjectivesUpdate;
            }
        }
        #endregion

        #region DevConsole
        public class StringToObjectiveIdConverter : StringToStringCollectionEntryConverter
        {
            protected override System.Collections.Generic.List<string> Entries
            {
                // Supplies the current objective ids as the allowed entries for the console
                // command's string argument.
                get { return new System.Collections.Generic.List<string>(TPSingleton<Run.TrackedData.TrackedDataManager>.Instance.ObjectivesOwner.Objectives.Select(objective => objective.Id)); }
            }
        }

        [DevConsoleCommand("ObjectiveSetCompleted", Options = DevConsoleCommandOptions.Cheat)]
        public static void DBG_ObjectiveSetCompleted([StringConverter(typeof(StringToObjectiveIdConverter))] string objectiveId = null)
        {
            // A missing or unknown id yields null from GetObjectiveById, which is reported to the
            // console instead of being forced.
            Objective objectiveToSetCompleted = TPSingleton<Run.TrackedData.TrackedDataManager>.Instance.ObjectivesOwner.GetObjectiveById(objectiveId);
            if (objectiveToSetCompleted == null)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsoleError("The objective " + objectiveId + " does not exist.");
                return;
            }
            objectiveToSetCompleted.ForceSetObjectiveCompleted();
        }
        #endregion

        #region Serialized
        public class ObjectivesOwnerSerialized : ISerializedData
        {
            public Objective.ObjectiveSerialized[] ObjectivesSerialized { get; set; }
        }

        public void Deserialize(ISerializedData serializedData)
        {
            ObjectivesOwnerSerialized objectivesOwnerSerialized = serializedData as ObjectivesOwnerSerialized;

            if (objectivesOwnerSerialized != null)
            {
                // Saved entries are matched by id, not by position, so reordered or removed
                // objectives in the asset do not misassign data.
                foreach (Objective.ObjectiveSerialized objectiveSerialized in objectivesOwnerSerialized.ObjectivesSerialized)
                {
                    Objective objective = GetObjectiveById(objectiveSerialized.Id);

                    if (objective != null)
                    {
                        objective.Deserialize(objectiveSerialized);
                        if (objective.IsCompleted)
                        {
                            // Prestige for loaded completed objectives is added to whatever
                            // TotalPrestigeEarned already holds.
                            TotalPrestigeEarned += objective.Difficulty.PrestigeAmountReward;
                        }
                    }
                    else
                    {
                        LogWarning($"A saved objective with id {objectiveSerialized.Id} couldn't be found and loaded !", CLogLevel.Verbose);
                    }
                }
            }
        }

        public ISerializedData Serialize()
        {
            // Produces one entry per objective, in array order.
            Objective.ObjectiveSerialized[] objectivesSerialized = new Objective.ObjectiveSerialized[objectives.Length];
            for (int i = 0; i < objectives.Length; i++)
            {
                objectivesSerialized[i] = objectives[i].Serialize() as Objective.ObjectiveSerialized;
            }
            
            ObjectivesOwnerSerialized objectivesOwnerSerialized = new ObjectivesOwnerSerialized()
            {
                ObjectivesSerialized = objectivesSerialized
            };

            return objectivesOwnerSerialized;
        }
        #endregion
    }
}
