/*
 * Holds one tutorial sequence as an asset: an ordered list of entries that run one at a time, plus
 * a trigger, trigger conditions, a focus and two effect lists. Init sets the starting state from a
 * save or from the tutorial setting, links entries to this sequence, and watches the focus and
 * trigger only while the sequence can still run. When the trigger fires and its conditions pass,
 * the sequence hands itself to the owner, which chooses between Triggered and Paused. After Init,
 * state moves through ChangeCurrentState, which raises events, runs effects and, on Triggered or
 * Resumed, advances to the next unfinished entry. Serialize and Deserialize round-trip the state,
 * the entry saves and the sequence data.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using Kingdom.Run.Tutorial.EntryData;
using Kingdom.Run.Tutorial.SequenceFocus;
using Kingdom.Run.Tutorial.SequenceTrigger;
using Kingdom.Run.Tutorial.TutorialCondition;
using TPLib;
using Framework.Save;

namespace Kingdom.Run.Tutorial
{
    /// <summary>
    /// Runtime state such as CurrentState is held on this asset instance itself and is reset only
    /// by Init or Deserialize.
    /// </summary>
    [CreateAssetMenu(fileName = "Tutorial Sequence 01", menuName = "Kingdom/Tutorial/New Tutorial Sequence", order = 0)]
    public class TutorialSequence : SerializedScriptableObject, ISerializable
    {
        #region Serialized
        [SerializeField]
        private string id;

        /// <summary>
        /// A higher value wins. When this sequence triggers, the owner pauses active sequences with
        /// a lower Priority, and it resumes paused sequences highest Priority first. The default is
        /// 100.
        /// </summary>
        [SerializeField]
        private int priority = 100;

        /// <summary>
        /// Order matters: CurrentNotCompletedEntry walks this array from index 0, so entries run in
        /// array order. Init restores entry saves by index, so reordering entries misaligns
        /// existing saves.
        /// </summary>
        [SerializeField]
        private TutorialEntry[] entries;

        /// <summary>
        /// Optional. While the sequence is live, losing focus pauses the sequence and gaining focus
        /// asks the owner to resume paused ones.
        /// </summary>
        [SerializeField]
        private TutorialSequenceFocus focus;

        /// <summary>
        /// Optional. It is listened to only while the state is WaitingToTrigger.
        /// </summary>
        [SerializeField]
        private TutorialSequenceTrigger trigger;

        [SerializeField]
        [Tooltip("Required conditions to trigger the sequence, only checked when the trigger is fired")]
        private TutorialConditions triggerConditions;

        /// <summary>
        /// Runs each time ChangeCurrentState actually enters Complete.
        /// </summary>
        [SerializeField]
        private TutorialEffect.TutorialEffect[] effectsOnComplete;

        /// <summary>
        /// Runs only on the first move into Triggered after Init, guarded by triggeredEffectsDone.
        /// </summary>
        [SerializeField]
        private TutorialEffect.TutorialEffect[] effectsOnTriggered;
        #endregion

        /// <summary>
        /// Holds data taken from the trigger payload. Init clears it, and a matching save restores
        /// it.
        /// </summary>
        private TutorialSequenceDataList sequenceDataList = new TutorialSequenceDataList();

        /// <summary>
        /// Set when the on-triggered effects have run, so resuming from Paused does not run them
        /// again; cleared by Init.
        /// </summary>
        private bool triggeredEffectsDone;

        #region Public properties
        public TutorialEntry[] Entries
        {
            get
            {
                return entries;
            }
        }

        /// <summary>
        /// Returns the first entry in array order that is not Complete, or null when there are no
        /// entries or all are complete. This is how the sequence tracks its position without an
        /// index field.
        /// </summary>
        public TutorialEntry CurrentNotCompletedEntry
        {
            get
            {
                if (entries != null && entries.Length > 0)
                {
                    TutorialEntry tutorialEntry = null;
                    for (int i = 0; i < entries.Length; i++)
                    {
                        tutorialEntry = entries[i];
                        if (tutorialEntry.CurrentState != SequenceState.Complete)
                        {
                            return tutorialEntry;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Within this class only Init sets it directly. Every other change goes through
        /// ChangeCurrentState so that events and effects run.
        /// </summary>
        public SequenceState CurrentState { get; protected set; }

        public string Id
        {
            get
            {
                return id;
            }
        }

        public int Priority
        {
            get
            {
                return priority;
            }
        }

        public TutorialSequenceDataList SequenceDataList
        {
            get
            {
                return sequenceDataList;
            }
        }

        public TutorialSequenceFocus SequenceFocus
        {
            get
            {
                return focus;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Per-instance event that the owner subscribes to. Both events start with an empty
        /// handler, so invoking them needs no null check.
        /// </summary>
        public event Action<TutorialSequence, SequenceState> OnStateChanged = (a,b) => { };
        /// <summary>
        /// Static, so it fires for state changes of every sequence, not just one.
        /// </summary>
        public static event Action<TutorialSequence> OnSequenceStateChanged = (a) => { };

        #endregion

        #region Public methods
        /// <summary>
        /// A missing conditions object counts as met.
        /// </summary>
        public bool AreTriggerConditionsMet()
        {
            return triggerConditions == null || triggerConditions.AreConditionsMet();
        }

        /// <summary>
        /// A call with the current state returns early, so events and effects run only on a real
        /// change.
        /// </summary>
        public void ChangeCurrentState(SequenceState newState)
        {
            if (newState == CurrentState)
                return;

            TutorialManager.Instance.TutorialSequencesOwner?.Log($"TutorialSequence ChangeCurrentState, sequence: {Id}, State '{CurrentState}' => '{newState}'");

            CurrentState = newState;
            // Listeners, including the owner's active and paused bookkeeping, see the new state
            // before any effects run or the next entry is triggered.
            OnStateChanged?.Invoke(this, newState);
            OnSequenceStateChanged(this);

            // On Complete, the effects run and the focus is released, so later focus changes no
            // longer pause or resume this sequence.
            if (CurrentState == SequenceState.Complete)
            {
                TriggerEffectsOnSequenceComplete();
                if (focus != null)
                {
                    focus.UnSubscribeEvents();
                    focus.OnFocusChanged -= CheckFocusChanged;
                }
            }
            else if (CurrentState == SequenceState.Triggered && !triggeredEffectsDone)
            {
                // The flag is set before the effects run, so a Paused to Triggered move through
                // ResumeSequence does not run them a second time.
                triggeredEffectsDone = true;
                TriggerEffectsOnSequenceTriggered();
            }

            // Entering Triggered or Resumed advances to the first unfinished entry. If none is
            // left, TriggerNextEntry completes the sequence instead.
            if ((CurrentState == SequenceState.Resumed || CurrentState == SequenceState.Triggered))
            {
                TriggerNextEntry();
            }
        }

        /// <summary>
        /// Loads the state from a save whose Id matches, or else sets a fresh state.
        /// forceStateReset starts the sequence as WaitingToTrigger even when the tutorial is
        /// disabled, and it is passed on to entries that have no save.
        /// </summary>
        public virtual void Init(TutorialSequenceSerialized tutorialSequenceSave = null, bool forceStateReset = false)
        {
            SequenceDataList?.Init();
            triggeredEffectsDone = false;

            if (tutorialSequenceSave != null)
            {
                if (Id == tutorialSequenceSave.Id)
                {
                    // The state is stored as its int value, so the SequenceState member order must
                    // stay stable for old saves to load correctly.
                    CurrentState = (SequenceState)tutorialSequenceSave.State;

                    if (Entries != null && Entries.Length > 0)
                    {
                        // Entries of a completed sequence are neither linked nor restored here.
                        if (CurrentState != SequenceState.Complete)
                        {
                            for (int i = 0; i < Entries.Length; i++)
                            {
                                Entries[i].LinkedSequence = this;

                                // A save with fewer entries than the asset is handled per index.
                                // For example, 3 saved entries for 5 on the asset restores entries
                                // 0 to 2 and inits entries 3 and 4 fresh, with a warning for each.
                                if (tutorialSequenceSave.EntriesSerialized != null && i < tutorialSequenceSave.EntriesSerialized.Length)
                                {
                                    Entries[i].Deserialize(tutorialSequenceSave.EntriesSerialized[i]);
                                }
                                else
                                {
                                    Entries[i].Init(null, forceStateReset);
                                    TutorialManager.Instance.TutorialSequencesOwner?.LogWarning("A tutorial entry without a save has been loaded !");
                                }
                            }
                        }
                    }

                    SequenceDataList.Deserialize(tutorialSequenceSave.SequenceDataListSerialized);
                }
                else
                {
                    // On an Id mismatch, CurrentState and the entries keep their previous values.
                    // Only the data list and triggeredEffectsDone were reset above.
                    TutorialManager.Instance.TutorialSequencesOwner?.LogWarning("Trying to load the save of a tutorial sequence with a different id !");
                }
            }
            else
            {
                // With no save and the tutorial disabled, the sequence is left in None, which the
                // focus and trigger setup below treats as inactive.
                if (TutorialManager.Instance.TutorialSettings.IsTutorialEnabled || forceStateReset)
                {
                    CurrentState = SequenceState.WaitingToTrigger;
                }
                else
                {
                    CurrentState = SequenceState.None;
                }

                if (Entries != null && Entries.Length > 0)
                {
                    for (int i = 0; i < Entries.Length; i++)
                    {
                        Entries[i].LinkedSequence = this;
                        Entries[i].Init(null, forceStateReset);
                    }
                }
            }

            if(focus != null)
            {
                // Unsubscribing first keeps repeated Init calls from stacking handlers.
                focus.OnFocusChanged -= CheckFocusChanged;

                // The focus is watched only while the sequence can still run.
                if (CurrentState != SequenceState.Complete && CurrentState != SequenceState.None)
                {
                    focus.Init();
                    focus.OnFocusChanged += CheckFocusChanged;
                }
            }

            InitTrigger();
        }

        /// <summary>
        /// Subscribes to the trigger only while the state is WaitingToTrigger. In any other state
        /// it has the trigger remove its listener, so a triggered or completed sequence is not
        /// triggered again.
        /// </summary>
        public void InitTrigger()
        {
            if (trigger != null)
            {
                trigger.OnTriggered -= CheckTriggerConditionMet;

                if (CurrentState == SequenceState.WaitingToTrigger)
                {
                    trigger.LinkedSequence = this;
                    trigger.Init();
                    trigger.OnTriggered += CheckTriggerConditionMet;
                }
                else
                {
                    trigger.RemoveListener();
                }
            }
        }

        /// <summary>
        /// Only a Triggered sequence pauses. The sequence changes state first, so the owner moves
        /// it to the paused list before the running entry is paused.
        /// </summary>
        public void PauseSequence()
        {
            if (CurrentState != SequenceState.Triggered)
                return;

            ChangeCurrentState(SequenceState.Paused);

            TutorialEntry currentNotCompletedEntry = CurrentNotCompletedEntry;
            if (currentNotCompletedEntry != null && currentNotCompletedEntry.CurrentState == SequenceState.Triggered)
            {
                currentNotCompletedEntry.ChangeCurrentState(SequenceState.Paused);
            }
        }

        /// <summary>
        /// Mirror of PauseSequence. Changing to Triggered also runs TriggerNextEntry on the same
        /// first unfinished entry, before the explicit resume below.
        /// </summary>
        public void ResumeSequence()
        {
            if (CurrentState != SequenceState.Paused)
                return;

            ChangeCurrentState(SequenceState.Triggered);

            TutorialEntry currentNotCompletedEntry = CurrentNotCompletedEntry;
            if (currentNotCompletedEntry != null && currentNotCompletedEntry.CurrentState == SequenceState.Paused)
            {
                currentNotCompletedEntry.ChangeCurrentState(SequenceState.Triggered);
            }
        }

        /// <summary>
        /// With no argument, completes whatever entry is current. With an argument, completes only
        /// if its Id matches the current entry's, so a completion from another entry is ignored. It
        /// then triggers the next entry or completes the sequence.
        /// </summary>
        public void SetCurrentEntryComplete(TutorialEntry entryToSetCompleted = null)
        {
            TutorialEntry currentNotCompletedEntry = CurrentNotCompletedEntry;
            if (currentNotCompletedEntry != null && (entryToSetCompleted == null || (entryToSetCompleted != null && currentNotCompletedEntry.Id == entryToSetCompleted.Id)))
            {
                currentNotCompletedEntry.ChangeCurrentState(SequenceState.Complete);
                TriggerNextEntry();
            }
        }

        /// <summary>
        /// Completes every entry and then the sequence, which runs effectsOnComplete unless the
        /// sequence was already Complete.
        /// </summary>
        public void SkipSequence()
        {
            if (Entries != null && Entries.Length > 0)
            {
                for (int i = 0; i < Entries.Length; i++)
                {
                    Entries[i].ChangeCurrentState(SequenceState.Complete);
                }
            }
            ChangeCurrentState(SequenceState.Complete);
        }

        /// <summary>
        /// For example, with entries A (Complete), B (not complete) and C, B is triggered. When
        /// every entry is Complete, the sequence moves to Complete unless it already is.
        /// </summary>
        public void TriggerNextEntry()
        {
            TutorialEntry currentNotCompletedEntry = CurrentNotCompletedEntry;
            if (currentNotCompletedEntry != null)
            {
                currentNotCompletedEntry.ChangeCurrentState(SequenceState.Triggered);
            }
            else
            {
                if (CurrentState != SequenceState.Complete)
                    ChangeCurrentState(SequenceState.Complete);
            }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Losing focus pauses this sequence, which only acts if it is Triggered. Regaining focus
        /// does not resume it directly but lets the owner pick the highest-priority focused paused
        /// sequence.
        /// </summary>
        protected void CheckFocusChanged()
        {
            if (CurrentState == SequenceState.Complete)
                return;

            if (focus.CurrentlyFocused)
            {
                if (TutorialManager.Instance.TutorialSequencesOwner != null)
                {
                    TutorialManager.Instance.TutorialSequencesOwner.CheckResumePausedSequences();
                }
            }
            else
            {
                PauseSequence();
            }
        }

        /// <summary>
        /// Conditions are checked only when the trigger fires. If they are unmet, the sequence
        /// stays subscribed and waits for the next firing.
        /// </summary>
        protected void CheckTriggerConditionMet(TutorialEntryData triggerData)
        {
            if (CurrentState == SequenceState.WaitingToTrigger)
            {
                if (AreTriggerConditionsMet())
                {
                    // The listener is dropped before the handoff, so further firings are ignored.
                    trigger.RemoveListener();
                    trigger.OnTriggered -= CheckTriggerConditionMet;

                    if (triggerData != null)
                    {
                        // The payload is stored and the dynamic data is computed before the owner
                        // triggers the sequence.
                        sequenceDataList.AddTutorialEntryData(triggerData);
                        sequenceDataList.ComputeDynamicData();
                    }
                    // The owner chooses between Triggered and Paused based on focus and priority.
                    TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.TryTriggeringSequence(this);
                }
            }
        }

        /// <summary>
        /// Effects run in array order.
        /// </summary>
        protected void TriggerEffectsOnSequenceComplete()
        {
            if (effectsOnComplete != null && effectsOnComplete.Length > 0)
            {
                for (int i = 0; i < effectsOnComplete.Length; i++)
                {
                    effectsOnComplete[i].TriggerEffect();
                }
            }
        }

        protected void TriggerEffectsOnSequenceTriggered()
        {
            if (effectsOnTriggered != null && effectsOnTriggered.Length > 0)
            {
                for (int i = 0; i < effectsOnTriggered.Length; i++)
                {
                    effectsOnTriggered[i].TriggerEffect();
                }
            }
        }
        #endregion

        #region ISerializable methods
        /// <summary>
        /// Entry saves are stored by index, matching how Init restores them, and the state is saved
        /// as its int value.
        /// </summary>
        public virtual ISerializedData Serialize()
        {
            TutorialEntry.TutorialEntrySerialized[] tutorialEntriesSerialized = new TutorialEntry.TutorialEntrySerialized[Entries.Length];
            for (int i = 0; i < Entries.Length; i++)
            {
                tutorialEntriesSerialized[i] = Entries[i].Serialize() as TutorialEntry.TutorialEntrySerialized;
            }

            TutorialSequenceSerialized tutorialSequenceSerialized = new TutorialSequenceSerialized()
            {
                Id = id,
                State = (int)CurrentState,
                EntriesSerialized = tutorialEntriesSerialized,
                SequenceDataListSerialized = SequenceDataList?.Serialize() as TutorialSequenceDataList.TutorialSequenceDataListSerialized
            };

            return tutorialSequenceSerialized;
        }

        /// <summary>
        /// Goes through Init with forceStateReset false. Data of another type becomes null through
        /// the as cast, and Init then treats it as having no save.
        /// </summary>
        public virtual void Deserialize(ISerializedData serializedData)
        {
            TutorialSequenceSerialized data = (serializedData as TutorialSequenceSerialized);

            Init(data);
        }

        /// <summary>
        /// Save shape for one sequence. Its Id lets Init reject a save that belongs to a different
        /// sequence.
        /// </summary>
        public class TutorialSequenceSerialized : ISerializedData
        {
            public string Id { get; set; }
            public int State { get; set; }
            public TutorialEntry.TutorialEntrySerialized[] EntriesSerialized { get; set; }
            public TutorialSequenceDataList.TutorialSequenceDataListSerialized SequenceDataListSerialized { get; set; }
        }
        #endregion
    }
}
