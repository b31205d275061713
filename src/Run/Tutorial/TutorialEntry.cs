/*
 * Defines one tutorial step as an editor asset: its text keys, formatting, anchor and box
 * settings, and its runtime SequenceState. Init sets the state from a save or from the tutorial
 * settings. While the step is still live, Init also wires the completion trigger so that, when it
 * fires, the step is handed back to LinkedSequence as complete. ChangeCurrentState is the path for
 * later transitions: it prepares the static data list on Triggered and notifies both per-entry and
 * global listeners. Serialize and Deserialize round-trip just the id and the state as an int.
 */
using System;
using FMODUnity;
using Framework;
using Framework.Save;
using Kingdom.Run.Tutorial.EntryData;
using Kingdom.Run.Tutorial.SequenceTrigger;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using static Kingdom.Run.Tutorial.EntryTextFormatter.TutorialEntryTextFormatter;

namespace Kingdom.Run.Tutorial
{
    [CreateAssetMenu(fileName = "Tutorial Entry 01", menuName = "Kingdom/Tutorial/New Tutorial Entry")]
    public class TutorialEntry : SerializedScriptableObject, ISerializable
    {
        /// <summary>
        /// Must equal the Id in a save for Init to restore from it, and also forms the end of
        /// DescriptionLocaKey.
        /// </summary>
        [SerializeField] private string id;

        [SerializeField] private string titleTextKey;

        [SerializeField] private TutorialSequenceTrigger triggerToComplete;
        [SerializeField] private TutorialEntryAnchor tutorialBoxAnchor;

        [SerializeField]
        [Tooltip("Set text formatters to parse the description & click to continue text content")]
        private TutorialEntryTextFormatting textFormatting;

        [SerializeField] [Tooltip("Define static data, such a villagers or buildings to use in Text Formatting")]
        private TutorialEntryDataList staticDataList;

        [SerializeField] private Display.TutorialBoxType tutorialBoxType;
        [SerializeField] private Display.TutorialBoxSettings tutorialBoxSettings;

        [SerializeField] private bool overrideClickToContinueText;
        [SerializeField] private string overridenClickToContinueText;

        public string Id => id;
        public SequenceState CurrentState { get; protected set; }
        /// <summary>
        /// Built from the id rather than stored, so an id of "Farm01" gives
        /// "Tutorial_Entry_Description_Farm01".
        /// </summary>
        public string DescriptionLocaKey => "Tutorial_Entry_Description_" + id;
        public bool OverrideClickToContinueText => overrideClickToContinueText;
        public string OverridenClickToContinueText => overridenClickToContinueText;
        public TutorialEntryDataList StaticDataList => staticDataList;
        public TutorialEntryTextFormatting TextFormatting => textFormatting;
        public string TitleLocaKey => titleTextKey;
        public TutorialEntryAnchor TutorialBoxAnchor => tutorialBoxAnchor;
        public Display.TutorialBoxSettings TutorialBoxSettings => tutorialBoxSettings;
        public Display.TutorialBoxType TutorialBoxType => tutorialBoxType;
        /// <summary>
        /// Must be assigned before Init and before the trigger fires, since Init hands it to the
        /// trigger and completion calls into it.
        /// </summary>
        public TutorialSequence LinkedSequence { get; set; }

        /// <summary>
        /// Both events start with an empty handler so they can be raised without a null check, even
        /// after every subscriber has left.
        /// </summary>
        public event Action<TutorialEntry, SequenceState> OnStateChanged = (a, b) => { };
        public static event Action<TutorialEntry, SequenceState> OnEntryStateChanged = (a, b) => { };

        /// <summary>
        /// Setting the state the entry already holds does nothing and raises no event. Otherwise
        /// the data list is prepared before any listener runs, so handlers of a Triggered change
        /// can read it; the instance event fires before the static one.
        /// </summary>
        public void ChangeCurrentState(SequenceState newState)
        {
            if (CurrentState == newState) return;
            CurrentState = newState;
            if (CurrentState == SequenceState.Triggered && staticDataList != null)
            {
                InitEntryDataList();
            }

            OnStateChanged(this, newState);
            OnEntryStateChanged(this, newState);
        }

        /// <summary>
        /// Init never raises the state events. With a save whose id differs, only a warning is
        /// logged and the current state is kept. Without a save, forceStateReset puts the entry in
        /// WaitingToTrigger even when the settings disable tutorials; it is ignored when a save is
        /// given.
        /// </summary>
        public virtual void Init(TutorialEntrySerialized tutorialEntrySave = null, bool forceStateReset = false)
        {
            if (tutorialEntrySave != null)
            {
                if (Id == tutorialEntrySave.Id)
                {
                    CurrentState = (SequenceState) tutorialEntrySave.State;

                    // A restored Triggered or Paused entry needs its data list ready again, since the
                    // ChangeCurrentState path that would initialise it is skipped on load.
                    if (CurrentState == SequenceState.Triggered || CurrentState == SequenceState.Paused)
                    {
                        InitEntryDataList();
                    }
                }
                else
                {
                    Debug.LogWarning("Trying to load the save of a tutorial entry with a different id ! (" + Id +
                                     " and " + tutorialEntrySave.Id + ")");
                }
            }
            else if (TPSingleton<TutorialManager>.Instance.TutorialSettings.IsTutorialEnabled || forceStateReset)
            {
                CurrentState = SequenceState.WaitingToTrigger;
            }
            else
            {
                CurrentState = SequenceState.None;
            }

            if (triggerToComplete != null)
            {
                // Unsubscribing first keeps repeated Init calls from stacking handlers, and
                // Complete or None entries are left with no handler at all.
                triggerToComplete.OnTriggered -= CheckTriggerConditionMet;
                if (CurrentState != SequenceState.Complete && CurrentState != SequenceState.None)
                {
                    triggerToComplete.LinkedSequence = LinkedSequence;
                    triggerToComplete.Init();
                    triggerToComplete.OnTriggered += CheckTriggerConditionMet;
                }
            }
        }

        /// <summary>
        /// Unhooks and removes the listener before reporting completion, so one trigger completes
        /// the entry at most once per Init; triggerData is not used here.
        /// </summary>
        protected void CheckTriggerConditionMet(TutorialEntryData triggerData)
        {
            if (CurrentState != SequenceState.Complete)
            {
                triggerToComplete.OnTriggered -= CheckTriggerConditionMet;
                triggerToComplete.RemoveListener();
                LinkedSequence.SetCurrentEntryComplete(this);
            }
        }

        protected void InitEntryDataList()
        {
            if (staticDataList == null) return;
            staticDataList.LinkedEntry = this;
            staticDataList.Init();
        }

        /// <summary>
        /// Only the id and the state are saved, with the state stored as the int value of its enum
        /// member.
        /// </summary>
        public virtual ISerializedData Serialize()
        {
            return new TutorialEntrySerialized
            {
                Id = Id,
                State = (int) CurrentState
            };
        }

        public virtual void Deserialize(ISerializedData serializedData)
        {
            // Data of another type becomes null here, which Init treats like having no save, so
            // the state is reset from the tutorial settings.
            var castedSave = serializedData as TutorialEntrySerialized;
            Init(castedSave);
        }

        public class TutorialEntrySerialized : ISerializedData
        {
            public string Id { get; set; }
            public int State { get; set; }
        }
    }
}
