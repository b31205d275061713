/*
 * Plays the sequence of dating scenes for the dating space's potential couple. Init clears any
 * previous run, releases pooled scenes and rebuilds DatingScenes. It picks an answers count and a
 * starting affection for the couple, then takes the scenes configured for that count from a reuse
 * pool keyed by id. StartPlayingScenes walks the scenes and their steps. SetCurrentStepComplete
 * records an answer, recomputes the couple's affection from the good answers and advances past
 * skipped steps until OnPlayingScenesComplete fires. While playing, removal or marriage of either
 * partner aborts the run.
 */
using Framework;
using Kingdom.Application.Generic;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingScene
{
    [CreateAssetMenu(fileName = "Dating Scenes Player", menuName = "Kingdom/Couple/Dating Scenes Player", order = 0)]
    public class DatingScenesPlayer : SerializedScriptableObject
    {
        /// <summary>
        /// Resolved through the TownManager each time, so it is null whenever no TownManager
        /// exists.
        /// </summary>
        public static DatingScenesPlayer Instance
        {
            get
            {
                if (!TPSingleton<TownManager>.Exist())
                    return null;

                return TPSingleton<TownManager>.Instance.DatingOwner.DatingSpace.DatingScenesPlayer;
            }
        }

        /// <summary>
        /// Every event starts as an empty delegate so it can be raised without null checks.
        /// </summary>
        public event Action OnAbortPlayingScenes = () => { };
        public event Action OnInitComplete = () => { };
        public event Action OnSceneBackgroundChanged = () => { };
        public event Action<DatingSceneTopicAnswer> OnPlayerAnswerSelected = (a) => { };
        public event Action OnSceneChanged = () => { };
        public event Action OnSceneStepChanged = () => { };
        public event Action OnPlayingScenesComplete = () => { };

        public List<DatingScene> DatingScenes { get; protected set; } = new List<DatingScene>();

        public bool AreScenesPlaying { get; protected set; }

        public DatingScene CurrentScene
        {
            get
            {
                // Once the last scene has ended, the index equals Count, so this returns null
                // instead of throwing.
                if (CurrentSceneIndex >= DatingScenes.Count)
                    return null;

                return DatingScenes[CurrentSceneIndex];
            }
        }

        public DatingSceneStep CurrentSceneStep
        {
            get
            {
                // Null when there is no current scene or the step index has run past its steps.
                if (CurrentScene == null ||
                    CurrentSceneStepIndex >= CurrentScene.Steps.Length)
                    return null;

                return CurrentScene.Steps[CurrentSceneStepIndex];
            }
        }

        public int CurrentSceneIndex { get; protected set; }

        public int CurrentSceneStepIndex { get; protected set; }

        public int DefaultMaxAnswersNb => defaultMaxAnswersNb;

        public string EditorTooltipDicoScenes => $"Dictionary of scenes used depending on available player answers, the classic player answers nb are {defaultMaxAnswersNb}";

        public DatingScene PreviousDatingScene
        {
            get
            {
                // Null on the first scene or when the index is past the list.
                if( CurrentSceneIndex <= 0 ||
                    CurrentSceneIndex - 1 >= DatingScenes.Count)
                    return null;

                return DatingScenes[CurrentSceneIndex - 1];
            }
        }

        /// <summary>
        /// Maps an answers count to the ordered reference scenes played for that count.
        /// defaultMaxAnswersNb is the key used when the couple is incomplete.
        /// </summary>
        [SerializeField, Tooltip("$EditorTooltipDicoScenes")] Dictionary<int, DatingScene[]> refDicoScenesAnswersNb;
        [SerializeField] int defaultMaxAnswersNb = 3;

        /// <summary>
        /// Set at the start of InitDatingScenes; GetPooledDatingScene looks up reference scenes
        /// under this key, so it must be set before the pool is used.
        /// </summary>
        int currentMaxAnswersNb;
        /// <summary>
        /// The base affection added to the good-answer earnings on every affection update.
        /// </summary>
        float startingAffection;
        /// <summary>
        /// Scene instances kept across Init calls. An instance whose CurrentlyUsed is false and
        /// whose id matches is reused instead of being created again.
        /// </summary>
        List<DatingScene> pooledScenes = new List<DatingScene>();

        public static bool Exist() => Instance != null;

        /// <summary>
        /// Copies only the configuration. The dictionary reference is shared, not cloned, so both
        /// players see later edits to it.
        /// </summary>
        public void Copy(DatingScenesPlayer datingScenesPlayerToCopy)
        {
            defaultMaxAnswersNb = datingScenesPlayerToCopy.defaultMaxAnswersNb;
            refDicoScenesAnswersNb = datingScenesPlayerToCopy.refDicoScenesAnswersNb;
        }

        /// <summary>
        /// Order: the old list is emptied, every pooled scene is released so it can be reused, and
        /// then the new scenes are built before OnInitComplete fires.
        /// </summary>
        public void Init()
        {
            if( DatingScenes.Count > 0 )
                DatingScenes.Clear();

            ReleasePooledDatingScenes();

            AreScenesPlaying = false;

            InitDatingScenes();

            OnInitComplete();
        }

        /// <summary>
        /// Unanswered scenes are skipped. For example, answers of good, none and bad give 1.
        /// </summary>
        public int GetGoodAnswersNb()
        {
            int goodAnswersNb = 0;
            for (int i = 0; i < DatingScenes.Count; i++)
            {
                if (DatingScenes[i].PlayerAnswer == null)
                    continue;
                if (DatingScenes[i].PlayerAnswer.IsGoodAnswer)
                    goodAnswersNb++;
            }
            return goodAnswersNb;
        }

        /// <summary>
        /// Listeners are added before play starts so an abort can be caught. StartStepsSequence
        /// raises OnSceneStepChanged for the first shown step before OnSceneChanged fires below.
        /// Affection is applied once up front, with the starting affection plus the earnings for
        /// the current good-answer count.
        /// </summary>
        public void StartPlayingScenes()
        {
            AddCheckRemoveVillagerListerners();
            CurrentSceneIndex = 0;
            AreScenesPlaying = true;
            StartStepsSequence();
            UpdateAffectionWithPlayerAnswers();
            TPSingleton<TownManager>.Instance.DatingOwner.Log($"DatingScenesPlayer Start dating with the couple: {DatingSpace.Instance.PotentialCouple.Id}", TPLib.Log.CLogLevel.Debug);
            OnSceneChanged();
        }

        public void StopPlayingScenes()
        {
            AreScenesPlaying = false;
            RemoveCheckRemoveVillagerListerners();
        }

        /// <summary>
        /// A step must be current. Only steps with topic answers update affection and raise
        /// OnPlayerAnswerSelected, and only after the step has stored the answer, so the
        /// good-answer count already includes it.
        /// </summary>
        public void SetCurrentStepComplete(DatingSceneTopicAnswer playerAnswer = null)
        {
            CurrentSceneStep.SetStepComplete(playerAnswer);
            if (CurrentSceneStep.HasTopicAnswers)
            {
                UpdateAffectionWithPlayerAnswers();
                OnPlayerAnswerSelected(playerAnswer);
            }
            GoToNextStep();
        }

        public DatingScene GetPooledDatingScene(string id)
        {
            // An instance is reused only if it is free and its id matches; Use marks it taken, so
            // two scenes with the same id get separate instances.
            DatingScene pooledScene = pooledScenes.Find((datingSceneData) => !datingSceneData.CurrentlyUsed && datingSceneData.Id == id);
            if(pooledScene != null)
                pooledScene.Use();
            else
            {
                // Indexes the dictionary directly, so currentMaxAnswersNb must be a configured
                // key. InitDatingScenes calls this only when that key exists.
                DatingScene instanceRef = Array.Find(refDicoScenesAnswersNb[currentMaxAnswersNb], (aDatingScene) => aDatingScene.Id == id);
                if (instanceRef == null)
                {
                    TPSingleton<TownManager>.Instance.DatingOwner.LogError($"Couldn't find a dating scene with id {id} to instanciate in DatingScenesPlayer !");
                    return null;
                }
                // A new instance is created from the reference scene, copied from it, marked used
                // and kept in the pool for later Init calls.
                pooledScene = instanceRef.CreateInstance();
                pooledScene.Copy(instanceRef);
                pooledScene.Use();
                pooledScenes.Add(pooledScene);
            }
            return pooledScene;
        }

        public void TriggerOnSceneBackgroundChanged()
        {
            OnSceneBackgroundChanged();
        }

        protected void CurrentSceneEnded()
        {
            // If scenes remain, the next one is announced and its steps start; once the index
            // passes the last scene, play stops and completion is raised.
            CurrentSceneIndex++;
            if (CurrentSceneIndex < DatingScenes.Count)
            {
                OnSceneChanged();
                StartStepsSequence();
            }
            else
            {
                StopPlayingScenes();
                OnPlayingScenesComplete();
            }
        }

        /// <summary>
        /// Skipped steps are passed by recursion. With steps [A, skip, C], completing A moves to
        /// index 1, skips it and starts C. If every remaining step is skipped, the scene ends.
        /// </summary>
        protected void GoToNextStep()
        {
            CurrentSceneStepIndex++;
            if (CurrentScene != null && CurrentSceneStepIndex < CurrentScene.Steps.Length)
            {
                if (!CurrentSceneStep.MustBeSkipped)
                {
                    CurrentSceneStep.SetStepStarted();
                    CurrentSceneStep.DebugDisplayStep();
                    OnSceneStepChanged();
                }
                else
                    GoToNextStep();
            }
            else
                CurrentSceneEnded();
        }

        protected void InitDatingScenes()
        {
            currentMaxAnswersNb = defaultMaxAnswersNb;
            startingAffection = 0;
            // With an incomplete couple, the default answers count and a starting affection of 0
            // are kept.
            if (DatingSpace.Instance.PotentialCouple.Owner != null &&
                DatingSpace.Instance.PotentialCouple.Partner != null)
            {
                Kingdom.Run.Villager.Villager firstVillager = DatingSpace.Instance.PotentialCouple.Owner;
                Kingdom.Run.Villager.Villager secondVillager = DatingSpace.Instance.PotentialCouple.Partner;
                currentMaxAnswersNb = DateAnswersNbEffects.GetAnswersNbForCouple(firstVillager, secondVillager);
                startingAffection = DateStartingAffectionEffects.GetStartingAffectionForCouple(firstVillager, secondVillager);
            }
            int scenesWithAnswersNb = 0;
            // A count with no configured scenes only logs a warning and leaves zero scenes to
            // play.
            if (refDicoScenesAnswersNb.ContainsKey(currentMaxAnswersNb))
                scenesWithAnswersNb = refDicoScenesAnswersNb[currentMaxAnswersNb].Length;
            else
                TPSingleton<TownManager>.Instance.DatingOwner.LogWarning($"Missing DatingScenesPlayer scenes configuration for {currentMaxAnswersNb} answers nb");

            // Known topics are the partner's topic ids, and unknown ones are all topic ids minus
            // those. Both lists are shared by ref across scenes in order, so a scene's Init can
            // change what later scenes receive.
            List<string> currentCoupleKnownTopicsIds = new List<string>(DatingSpace.Instance.PotentialCouple.Partner.TopicsOwner.Topics.Keys);
            List<string> currentCoupleUnknownTopicsIds = TPSingleton<SettingsLinker>.Instance.TopicGlobalSettings.AllTopicItems.ItemsIds.Except(currentCoupleKnownTopicsIds).ToList();

            for (int i = 0; i < scenesWithAnswersNb; i++)
            {
                DatingScene pooledDatingScene = GetPooledDatingScene(refDicoScenesAnswersNb[currentMaxAnswersNb][i].Id);
                pooledDatingScene.Init(ref currentCoupleKnownTopicsIds, ref currentCoupleUnknownTopicsIds);
                DatingScenes.Add(pooledDatingScene);
            }
        }

        protected void ReleasePooledDatingScenes()
        {
            for (int i = 0; i < pooledScenes.Count; i++)
                pooledScenes[i].Release();
        }

        protected void StartStepsSequence()
        {
            // Starts at -1 because GoToNextStep increments first, so the first checked step is
            // index 0.
            CurrentSceneStepIndex = -1;
            GoToNextStep();
        }

        /// <summary>
        /// The value is rebuilt from the full good-answer count each time rather than accumulated.
        /// For example, a starting affection of 0.2 plus earnings of 0.3 passes 0.5.
        /// </summary>
        protected void UpdateAffectionWithPlayerAnswers()
        {
            float affectionToAdd = TPSingleton<TownManager>.Instance.DatingOwner.CoupleAffectionSettings.GetAnswersAffectionEarned(GetGoodAnswersNb());
            DatingSpace.Instance.PotentialCouple.CoupleAffection.TryChangeAffection(startingAffection + affectionToAdd);
        }

        void CheckNeedToRemoveVillager(Kingdom.Run.Villager.Villager removedVillager)
        {
            // Ignores null villagers and any event that arrives while no scenes are playing.
            if( removedVillager == null ||
                !AreScenesPlaying)
            {
                return;
            }
            if (removedVillager == DatingSpace.Instance.PotentialCouple.Owner ||
                removedVillager == DatingSpace.Instance.PotentialCouple.Partner)
            {
                // Play is stopped before OnAbortPlayingScenes is raised, so handlers already see
                // AreScenesPlaying as false.
                TPSingleton<TownManager>.Instance.DatingOwner.Log($"On DatingScenesPlayer aborted scenes, because of {removedVillager.Id} (died or remarried)", TPLib.Log.CLogLevel.Warning);
                StopPlayingScenes();
                OnAbortPlayingScenes();
            }
        }

        void CheckOnVillagerMarried(Kingdom.Run.Villager.Villager firstVillager, Kingdom.Run.Villager.Villager secondVillager)
        {
            // A marriage involving either member of the couple aborts play; each married villager
            // is checked on its own.
            CheckNeedToRemoveVillager(firstVillager);
            CheckNeedToRemoveVillager(secondVillager);
        }

        void AddCheckRemoveVillagerListerners()
        {
            TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerRemoved += CheckNeedToRemoveVillager;
            MarriedCouple.OnVillagersMarried += CheckOnVillagerMarried;
        }

        void RemoveCheckRemoveVillagerListerners()
        {
            // The TownManager may be gone at teardown. The static marriage event is always
            // unsubscribed so it stops referencing this asset.
            if( TPSingleton<TownManager>.Exist() )
                TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerRemoved -= CheckNeedToRemoveVillager;
            MarriedCouple.OnVillagersMarried -= CheckOnVillagerMarried;
        }

        void OnDestroy()
        {
            RemoveCheckRemoveVillagerListerners();
        }

        /// <summary>
        /// Dev-console helper: completes the current step. Answer steps take the answer at
        /// answerIndex, checked against the current scene's Answers range; other steps complete
        /// without an answer.
        /// </summary>
        [DevConsoleCommand("DatingSceneSetStepAnswer")]
        public static void DBG_TopicReplace(int answerIndex = 0)
        {
            if (Instance == null ||
                DatingSpace.Instance.PotentialCouple == null)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsoleError("The DatingScenesPlayer hasn't been initialized !");
                return;
            }
            if (!Instance.AreScenesPlaying)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The Couple {DatingSpace.Instance.PotentialCouple.Id} hasn't started dating !");
                return;
            }
            if (Instance.CurrentSceneStep.HasTopicAnswers)
            {
                int answersNb = Instance.CurrentScene.Answers.Count;
                if (answerIndex < 0 || answerIndex >= answersNb)
                {
                    TPSingleton<DebugManager>.Instance.LogDevConsoleError($"Please pick an answer index between 0 and {answersNb - 1} to select a valid answer !");
                    return;
                }
                Instance.SetCurrentStepComplete(Instance.CurrentScene.Answers[answerIndex]);
            }
            else
                Instance.SetCurrentStepComplete();
        }

        [DevConsoleCommand("DatingSceneGetStep")]
        public static void DBG_DatingSceneGetStepp()
        {
            if (Instance == null ||
                DatingSpace.Instance.PotentialCouple == null)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsoleError("The DatingInstance hasn't been initialized !");
                return;
            }
            if (!Instance.AreScenesPlaying)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsoleError($"The Couple {DatingSpace.Instance.PotentialCouple.Id} hasn't started dating !");
                return;
            }
            Instance.CurrentSceneStep.DebugDisplayStep();
        }
    }
}
