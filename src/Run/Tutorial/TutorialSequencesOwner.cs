/*
 * Tracks which tutorial sequences are running and which are paused, and chooses between them by
 * priority and focus. Init subscribes to every sequence's state event and to entry state changes,
 * then either inits the sequences fresh or leaves them for Deserialize to load. HasBeenInitialized
 * blocks list bookkeeping until one of those finishes. Each state change a sequence reports moves
 * it between ActiveSequences and PausedSequences. While any sequence is active, the TimeManager is
 * stopped and locked, and it returns to default speed when none are. Triggering a sequence pauses
 * lower-priority active ones, while completions, focus gains and run starts try to resume the best
 * focused paused sequence. Static dev console commands skip, list or reset sequences.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Framework;
using Framework.Save;
using Kingdom.Application;
using Kingdom.Application.Generic;
using Kingdom.Run.Timing;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;

namespace Kingdom.Run.Tutorial
{
    [CreateAssetMenu(fileName = "Tutorial Sequences Owner 01", menuName = "Kingdom/Tutorial/New Tutorial Sequences Owner", order = 0)]
    public class TutorialSequencesOwner : Owner, ISerializable
    {
        #region Serialized
        /// <summary>
        /// These are all the sequences this owner subscribes to, inits and saves. Init, Deserialize
        /// and Serialize read its Length directly, so it must be an array, possibly empty, and not
        /// null.
        /// </summary>
        [SerializeField]
        private TutorialSequence[] refSequences;

        /// <summary>
        /// The subset skipped by the TutorialSkipMainLoop command.
        /// </summary>
        [Space(20), SerializeField]
        private TutorialSequence[] mainLoopSequences;

        [SerializeField, Tooltip("Used for condition 'Main Loop Complete'")]
        private TutorialSequence mainLoopLastSequence;
        #endregion

        #region Public properties
        public int ActiveSequencesNb { get { return ActiveSequences.Count; } }

        /// <summary>
        /// Sequences whose last reported state was Triggered. Only the state handler adds to it,
        /// and InitActiveSequencesNb clears it.
        /// </summary>
        public List<TutorialSequence> ActiveSequences { get; protected set; } = new List<TutorialSequence>();
        public bool HasBeenInitialized { get; protected set; }
        /// <summary>
        /// True while any active sequence's current entry can be completed on click.
        /// CheckLockingPlayerActionsChanged recomputes it.
        /// </summary>
        public bool IsLockingPlayerActions { get; protected set; }

        public TutorialSequence MainLoopLastSequence
        {
            get
            {
                return mainLoopLastSequence;
            }
        }
        public TutorialSequence[] MainLoopSequences
        {
            get
            {
                return mainLoopSequences;
            }
        }
        /// <summary>
        /// Sequences whose last reported state was Paused. AddPausedSequence keeps it free of
        /// duplicates.
        /// </summary>
        public List<TutorialSequence> PausedSequences { get; protected set; } = new List<TutorialSequence>();

        public TutorialSequence[] Sequences
        {
            get
            {
                return refSequences;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised whenever ActiveSequences gains or loses a member.
        /// </summary>
        public event Action OnActiveSequencesChanged = () => { };
        #endregion

        #region Public methods
        /// <summary>
        /// Stops at the first active sequence whose current entry has CanCompleteEntryOnClick. With
        /// no active sequences, the flag becomes false.
        /// </summary>
        public void CheckLockingPlayerActionsChanged()
        {
            bool newIsLockingPlayerActions = false;
            if (ActiveSequencesNb > 0)
            {
                TutorialEntry currentNotCompletedEntry;
                for (int i = 0; i < ActiveSequences.Count; i++)
                {
                    currentNotCompletedEntry = ActiveSequences[i].CurrentNotCompletedEntry;
                    if (currentNotCompletedEntry != null && currentNotCompletedEntry.TutorialBoxSettings.CanCompleteEntryOnClick)
                    {
                        newIsLockingPlayerActions = true;
                        break;
                    }
                }
            }

            if (IsLockingPlayerActions != newIsLockingPlayerActions)
            {
                IsLockingPlayerActions = newIsLockingPlayerActions;
            }
        }

        /// <summary>
        /// Resumes the focused paused sequence with the highest priority, pausing the first active sequence if its priority is lower
        /// </summary>
        public void CheckResumePausedSequences()
        {
            if (PausedSequences.Count <= 0)
                return;

            TutorialSequence pausedSequence;
            TutorialSequence pausedSequenceToResume = null;
            // Only the first active sequence is compared against the candidates.
            TutorialSequence activeSequence = ActiveSequencesNb > 0 ? ActiveSequences[0] : null;

            for (int i = 0; i < PausedSequences.Count; i++)
            {
                pausedSequence = PausedSequences[i];
                if (pausedSequence != null && pausedSequence.SequenceFocus.CurrentlyFocused)
                {
                    if (pausedSequenceToResume == null)
                    {
                        pausedSequenceToResume = pausedSequence;
                    }
                    else if (pausedSequenceToResume.Priority < pausedSequence.Priority)
                    {
                        pausedSequenceToResume = pausedSequence;
                    }

                    // Each focused paused sequence becomes the candidate if there is none yet or
                    // if it has a higher Priority, and the candidate is then tested against the
                    // active sequence. If the active one is lower it is paused; otherwise the
                    // candidate is dropped. For example, active 200 and paused [150] resumes
                    // nothing, while active 100 and paused [50, 150] drops 50 and then lets 150
                    // pause the active one and resume. Pausing appends the active sequence to
                    // PausedSequences through the state event, so this loop can also visit it.
                    if (activeSequence != null)
                    {
                        if (activeSequence.Priority < pausedSequenceToResume.Priority)
                        {
                            activeSequence.PauseSequence();
                        }
                        else
                        {
                            pausedSequenceToResume = null;
                        }
                    }
                }
            }

            if (pausedSequenceToResume != null)
            {
                pausedSequenceToResume.ResumeSequence();
            }
        }

        /// <summary>
        /// Shares the same sequence asset arrays with the copied owner, so both refer to the same
        /// sequence objects and their state. The name gets this instance's id appended.
        /// </summary>
        public override void Copy(Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);

            TutorialSequencesOwner tutorialSequencesOwnerToCopy = ownerToCopy as TutorialSequencesOwner;
            if (tutorialSequencesOwnerToCopy != null)
            {
                name = tutorialSequencesOwnerToCopy.name + GetInstanceID().ToString();
                refSequences = tutorialSequencesOwnerToCopy.refSequences;
                mainLoopLastSequence = tutorialSequencesOwnerToCopy.mainLoopLastSequence;
                mainLoopSequences = tutorialSequencesOwnerToCopy.mainLoopSequences;
            }
        }

        /// <summary>
        /// Undoes the subscriptions Init makes, so Init can run again, for example from the reset
        /// command, without doubling the handlers.
        /// </summary>
        public void RemoveAllListeners()
        {
            if (Sequences.Length > 0)
            {
                for (int i = 0; i < Sequences.Length; i++)
                {
                    Sequences[i].OnStateChanged -= CheckSequenceStateChanged;
                }

            }
            TutorialEntry.OnEntryStateChanged -= CheckTutorialEntryTriggered;

            if (TPSingleton<SceneLoader>.Exist())
            {
                TPSingleton<SceneLoader>.Instance.OnRunStarted -= CheckResumePausedSequencesOnStart;
            }
        }

        /// <summary>
        /// Pauses every active sequence with a lower Priority than the new one. hasHigherPriority
        /// ends up true if any active sequence was lower or if none are active. For example, with
        /// active [120, 80] and a new sequence at 100, 80 is paused, 120 keeps running, and the new
        /// sequence still triggers if it is focused.
        /// </summary>
        public void TryTriggeringSequence(TutorialSequence sequenceToTrigger)
        {
            bool hasHigherPriority = false;
            if (ActiveSequencesNb > 0)
            {
                // Iterates backwards because pausing removes the sequence from ActiveSequences
                // through the state event during the loop.
                for (int i = ActiveSequencesNb - 1; i >= 0; i--)
                {
                    if (ActiveSequences[i].Priority < sequenceToTrigger.Priority)
                    {
                        hasHigherPriority = true;
                        ActiveSequences[i].PauseSequence();
                    }
                }
            }
            else
            {
                hasHigherPriority = true;
            }

            // An unfocused sequence, or one that outranks no active sequence, goes to Paused and
            // waits for CheckResumePausedSequences.
            if (sequenceToTrigger.SequenceFocus.CurrentlyFocused && hasHigherPriority)
            {
                sequenceToTrigger.ChangeCurrentState(SequenceState.Triggered);
            }
            else
            {
                sequenceToTrigger.ChangeCurrentState(SequenceState.Paused);
            }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// The Contains check keeps the list free of duplicates, and the lock state and listeners
        /// update only on a real change.
        /// </summary>
        protected void AddActiveSequence(TutorialSequence sequence)
        {
            if (sequence == null)
                return;

            if (!ActiveSequences.Contains(sequence))
            {
                ActiveSequences.Add(sequence);
                CheckLockingPlayerActionsChanged();
                OnActiveSequencesChanged.Invoke();
                TutorialManager.Instance.TutorialSequencesOwner?.Log($"Added active sequence: {sequence.Id}, active nb: {ActiveSequencesNb}");
            }
        }

        protected void AddPausedSequence(TutorialSequence sequence)
        {
            if (sequence == null)
                return;

            if (!PausedSequences.Contains(sequence))
            {
                PausedSequences.Add(sequence);
            }
        }

        /// <summary>
        /// Bound to SceneLoader.OnRunStarted so that paused sequences get a chance to resume when a
        /// run starts.
        /// </summary>
        protected void CheckResumePausedSequencesOnStart()
        {
            CheckResumePausedSequences();
        }

        /// <summary>
        /// Ignored until HasBeenInitialized is set, so state changes made while sequences load do
        /// not touch the lists. InitActiveSequencesNb rebuilds the paused list afterwards.
        /// </summary>
        protected void CheckSequenceStateChanged(TutorialSequence sequence, SequenceState newState)
        {
            if (!HasBeenInitialized)
                return;

            int previousActiveSequencesNb = ActiveSequencesNb;

            switch (newState)
            {
                case SequenceState.Triggered:
                    AddActiveSequence(sequence);
                    RemovePausedSequence(sequence);
                    break;
                case SequenceState.Paused:
                    AddPausedSequence(sequence);
                    RemoveActiveSequence(sequence);
                    break;
                // Any other state, such as Complete, WaitingToTrigger or Resumed, removes the
                // sequence from both lists.
                default:
                    RemoveActiveSequence(sequence);
                    RemovePausedSequence(sequence);
                    break;
            }

            // Time changes only when the active count crosses zero. Going from 0 to 1 or more
            // stops play and locks time. Going back to 0 unlocks time, restores the default speed
            // and resumes play.
            if (TPSingleton<TimeManager>.Exist() && previousActiveSequencesNb != ActiveSequencesNb)
            {
                if (ActiveSequencesNb == 0)
                {
                    TPSingleton<TimeManager>.Instance.ChangeIsLocked(false);
                    TPSingleton<TimeManager>.Instance.ChangeSpeed(TPSingleton<TimeManager>.Instance.AvailableSpeedsList.DefaultSpeedId, true);
                    TPSingleton<TimeManager>.Instance.Play(true);
                }
                else
                {
                    TPSingleton<TimeManager>.Instance.Play(false);
                    TPSingleton<TimeManager>.Instance.ChangeIsLocked(true);
                }
            }

            // A completion frees the stage, so the best focused paused sequence may resume.
            if(newState == SequenceState.Complete)
            {
                CheckResumePausedSequences();
            }
        }

        /// <summary>
        /// Fires for entries of every sequence, since the entry event is static. A newly triggered
        /// entry may change the player-action lock.
        /// </summary>
        protected void CheckTutorialEntryTriggered(TutorialEntry entry, SequenceState state)
        {
            if (state == SequenceState.Triggered)
            {
                CheckLockingPlayerActionsChanged();
            }
        }

        /// <summary>
        /// Rebuilds the lists from the sequence states after a load. The active list starts empty,
        /// so a sequence saved as Triggered is not re-added, while Paused ones are collected. With
        /// no sequences, it returns before clearing, leaving the lists as they were.
        /// </summary>
        protected void InitActiveSequencesNb()
        {
            if (Sequences.Length == 0)
                return;

            ActiveSequences.Clear();
            PausedSequences.Clear();

            TutorialSequence sequence;
            for (int i = 0; i < Sequences.Length; i++)
            {
                sequence = Sequences[i];
                if (sequence.CurrentState == SequenceState.Paused)
                {
                    AddPausedSequence(sequence);
                }
            }
        }

        /// <summary>
        /// Counterpart of AddActiveSequence. The lock state and listeners update only if the
        /// sequence was in the list.
        /// </summary>
        protected void RemoveActiveSequence(TutorialSequence sequence)
        {
            if (sequence == null)
                return;

            if (ActiveSequences.Contains(sequence))
            {
                ActiveSequences.Remove(sequence);
                CheckLockingPlayerActionsChanged();
                OnActiveSequencesChanged.Invoke();
                TutorialManager.Instance.TutorialSequencesOwner?.Log($"Removed active sequence: {sequence.Id}, active nb: {ActiveSequencesNb}");
            }
        }

        protected void RemovePausedSequence(TutorialSequence sequence)
        {
            if (sequence == null)
                return;

            if (PausedSequences.Contains(sequence))
            {
                PausedSequences.Remove(sequence);
            }
        }
        #endregion

        #region Dev methods
        /// <summary>
        /// Skips every sequence whose Id matches. The argument converter draws on the list of
        /// current sequence Ids.
        /// </summary>
        [DevConsoleCommand("TutorialSkipSequence", Options = DevConsoleCommandOptions.DoNotHideInDevConsole)]
        public static void DBG_TutorialSkipSequence([StringConverter(typeof(StringToTutorialSequenceIdConverter))] string sequenceId)
        {
            if (TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.Sequences.Length == 0)
                return;

            TutorialSequence tutorialSequence;
            for (int i = 0; i < TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.Sequences.Length; i++)
            {
                tutorialSequence = TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.Sequences[i];
                if (tutorialSequence != null && tutorialSequence.Id == sequenceId)
                {
                    tutorialSequence.SkipSequence();
                }
            }
        }

        /// <summary>
        /// Skipping completes each sequence, running its effectsOnComplete and, through the state
        /// events, removing it from the active and paused lists.
        /// </summary>
        [DevConsoleCommand("TutorialSkipAllSequences", Options = DevConsoleCommandOptions.DoNotHideInDevConsole)]
        public static void DBG_TutorialSkipAllSequences()
        {
            TutorialSequence tutorialSequence;
            for (int i = 0; i < TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.Sequences.Length; i++)
            {
                tutorialSequence = TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.Sequences[i];
                if (tutorialSequence != null)
                {
                    tutorialSequence.SkipSequence();
                }
            }
        }

        [DevConsoleCommand("TutorialSkipMainLoop", Options = DevConsoleCommandOptions.DoNotHideInDevConsole)]
        public static void DBG_TutorialSkipMainLoop()
        {
            if (TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.MainLoopSequences == null || TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.MainLoopSequences.Length == 0)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsole("Please fill TutorialSequencesOwner Main Loop Sequences to skip them !");
                return;
            }

            TutorialSequence tutorialSequence;
            for (int i = 0; i < TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.MainLoopSequences.Length; i++)
            {
                tutorialSequence = TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.MainLoopSequences[i];
                if (tutorialSequence != null)
                {
                    tutorialSequence.SkipSequence();
                }
            }
        }

        /// <summary>
        /// Builds the list by appending a separator after each Id and trimming the last one. For
        /// example, [a, b] gives "a, b, " and then "a, b". Nothing is logged when no sequence is
        /// active.
        /// </summary>
        [DevConsoleCommand("TutorialGetActiveSequences", Options = DevConsoleCommandOptions.DoNotHideInDevConsole)]
        public static void DBG_TutorialGetActiveSequences()
        {
            if (TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.ActiveSequencesNb > 0)
            {
                string ids = string.Empty;
                string separator = ", ";
                for (int i = 0; i < TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.ActiveSequences.Count; i++)
                {
                    ids += TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.ActiveSequences[i].Id + separator;
                }
                ids = ids.Remove(ids.Length - separator.Length, separator.Length);

                TPSingleton<DebugManager>.Instance.LogDevConsole("Tutorial active sequences ids: " + ids);
            }
        }

        /// <summary>
        /// Re-runs Init with no save, which re-subscribes and inits every sequence fresh.
        /// </summary>
        [DevConsoleCommand("TutorialResetAllSequencesState", Options = DevConsoleCommandOptions.DoNotHideInDevConsole)]
        public static void DBG_TutorialResetAllSequencesState()
        {
            TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.Init();
        }
        #endregion

        #region ISerializable methods
        /// <summary>
        /// Matches saved sequences to assets by Id, so their order in the save does not matter. An
        /// asset with no matching save entry is not touched here. A missing save inits every
        /// sequence fresh instead.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            TutorialSequencesOwnerSerialized data = (serializedData as TutorialSequencesOwnerSerialized);
            if (data != null && data.Sequences != null)
            {
                for (int i = 0; i < Sequences.Length; i++)
                {
                    for (int c = 0; c < data.Sequences.Length; c++)
                    {
                        if (Sequences[i].Id == data.Sequences[c].Id)
                        {
                            Sequences[i].Deserialize(data.Sequences[c]);
                            break;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < Sequences.Length; i++)
                {
                    Sequences[i].Init();
                }

                LogWarning("TutorialSequencesOwner Deserialize, Sequences save is null ! ");
            }

            // When Init received save data, this is the only place HasBeenInitialized becomes
            // true, which enables the state bookkeeping.
            InitActiveSequencesNb();

            HasBeenInitialized = true;
        }

        /// <summary>
        /// The new keyword hides the base member, so a caller holding this object as an Owner does
        /// not reach this method.
        /// </summary>
        public new ISerializedData Serialize()
        {
            TutorialSequence.TutorialSequenceSerialized[] tutorialSequencesSerialized = new TutorialSequence.TutorialSequenceSerialized[Sequences.Length];
            for (int i = 0; i < Sequences.Length; i++)
            {
                tutorialSequencesSerialized[i] = Sequences[i].Serialize() as TutorialSequence.TutorialSequenceSerialized;
            }

            TutorialSequencesOwnerSerialized tutorialSequenceSerialized = new TutorialSequencesOwnerSerialized()
            {
                Sequences = tutorialSequencesSerialized
            };

            return tutorialSequenceSerialized;
        }

        public class TutorialSequencesOwnerSerialized : ISerializedData
        {
            public TutorialSequence.TutorialSequenceSerialized[] Sequences { get; set; }
        }
        #endregion

        #region Public classes
        /// <summary>
        /// Supplies the current sequence Ids for converting dev console arguments.
        /// </summary>
        public class StringToTutorialSequenceIdConverter : StringToStringCollectionEntryConverter
        {
            protected override List<string> Entries => new List<string>(TPSingleton<TutorialManager>.Instance.TutorialSequencesOwner.Sequences.Select(tutorialSequence => tutorialSequence.Id));
        }
        #endregion

        /// <summary>
        /// Without save data, it inits every sequence and finishes at once. With save data, the
        /// sequences are left for Deserialize, which sets HasBeenInitialized. The subscriptions are
        /// made in both cases, after RemoveAllListeners clears earlier ones.
        /// </summary>
        public override void Init(ISerializedData serializedData = null)
        {
            base.Init(serializedData);

            RemoveAllListeners();

            // Set to false before the sequences init, so the state changes they make are not
            // recorded in the lists.
            HasBeenInitialized = false;
            TutorialEntry.OnEntryStateChanged += CheckTutorialEntryTriggered;
            if (Sequences.Length > 0)
            {
                for (int i = 0; i < Sequences.Length; i++)
                {
                    Sequences[i].OnStateChanged += CheckSequenceStateChanged;
                    if (serializedData == null)
                    {
                        Sequences[i].Init();
                    }
                }
            }

            if (serializedData == null)
            {
                InitActiveSequencesNb();
                HasBeenInitialized = true;
            }

            TPSingleton<SceneLoader>.Instance.OnRunStarted += CheckResumePausedSequencesOnStart;
        }
    }
}
