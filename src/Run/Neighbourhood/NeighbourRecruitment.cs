/*
 * Runs neighbour recruitment as a cycle driven by days passing. While recruitment is closed,
 * RecruitmentCooldown counts down the days reported by TimeManager until recruitment opens. While
 * it is open, NewProposalTimer counts down, and when it runs out the slot neighbours are flagged
 * to be reset for a fresh proposal. Init builds two runtime slots from serialized templates, and a
 * recruit from either slot closes recruitment and starts a formula cooldown. Without save data
 * Init seeds the slots and the first cooldown; otherwise Deserialize restores the state and
 * restarts the timers.
 */
namespace Kingdom.Run.Neighbourhood
{
    using System;
    using DG.Tweening;
    using Framework;
    using Framework.Save;
    using Kingdom.Application.Formula;
    using Kingdom.Application.Generic;
    using Kingdom.Run.Neighbourhood.Neighbour;
    using Kingdom.Run.Resource;
    using Kingdom.Run.Timing;
    using Kingdom.Run.Town;
    using Sirenix.OdinInspector;
    using Sirenix.Serialization;
    using TPLib.Debugging;
    using TPLib.Debugging.Console;
    using TPLib;
    using UnityEngine;

    [CreateAssetMenu(fileName = "Neighbours Recruitment", menuName = "Kingdom/Neighbourhood/New NeighbourRecruitment")]
    public class NeighbourRecruitment : Owner, ISerializable, IAccessibleToPlayer
    {
        /// <summary>
        /// Shared settings asset. Init calls its Init, which prepares the cooldown and cost
        /// formulas before any value is read from them.
        /// </summary>
        [SerializeField] NeighbourRecruitmentSettings recruitmentSettings;

        /// <summary>
        /// Template slots set in the inspector. Init builds separate runtime slots from them, and
        /// the FemaleRecruitmentSlot and MaleRecruitmentSlot properties point at those runtime
        /// slots, not at these fields.
        /// </summary>
        [SerializeField] Neighbour.RecruitmentSlot femaleRecruitmentSlot;
        [SerializeField] Neighbour.RecruitmentSlot maleRecruitmentSlot;

        /// <summary>
        /// Exposed read-only through NeedThreshold. Copy assigns the same array reference, so a
        /// copy and its source share one array.
        /// </summary>
        [SerializeField] float[]  needThreshold;

        // Is neighbours recruitment available in neighbourhood menu ?
        public bool IsAccessibleToPlayer { get; private set; } = true;

        public NeighbourRecruitmentSettings RecruitmentSettings => recruitmentSettings;
        /// <summary>
        /// Static, so subscribers hear recruits from every NeighbourRecruitment instance. The
        /// argument is UsesCount after the increment.
        /// </summary>
        public static event Action<int> OnNeighbourRecruited = delegate {  };
        public event Action<bool> OnIsAccessibleToPlayerChanged = delegate {  };
        public event Action OnRecruitmentAvailableChanged = delegate {  };
        public event Action OnNewProposalTimerEnded = delegate {  };


        /// <summary>
        /// Runtime slot created in Init. The recruitment handler is attached to it there and
        /// detached in OnDestroy.
        /// </summary>
        public Neighbour.RecruitmentSlot FemaleRecruitmentSlot { get; protected set; }
        
        public Neighbour.RecruitmentSlot MaleRecruitmentSlot { get; protected set; }
        
        public bool AreTimersActive { get; protected set; }
        
        /// <summary>
        ///     IsThis UI available ?
        ///     Is the user able to recruit neighbours ?
        /// </summary>
        public bool IsRecruitmentAvailable { get; protected set; }
        
        /// <summary>
        /// Days left before the current proposal expires; it only counts down while
        /// IsRecruitmentAvailable is true. The public setter lets the debug command overwrite it.
        /// </summary>
        public int NewProposalTimer { get; set; }
        
        /// <summary>
        /// Days left before recruitment opens; it only counts down while IsRecruitmentAvailable is
        /// false.
        /// </summary>
        public int RecruitmentCooldown { get; protected set; }
        public float[] NeedThreshold => needThreshold;
        
        
        /// <summary>
        /// Number of recruits made. It is set to 0 on a fresh start and restored from save data.
        /// </summary>
        public int UsesCount { get; private set; }


        /// <summary>
        /// A repeated value is ignored, so OnIsAccessibleToPlayerChanged fires only on a real
        /// change.
        /// </summary>
        public void ChangeIsAccessibleToPlayer(bool newAccessible)
        {
            if (newAccessible == IsAccessibleToPlayer)
                return;
            
            IsAccessibleToPlayer = newAccessible;
            
            OnIsAccessibleToPlayerChanged.Invoke(IsAccessibleToPlayer);
        }
        
        
        /// <summary>
        /// Copies configuration only. Settings, slot templates and thresholds are assigned by
        /// reference, and runtime state such as the timers is left for Init.
        /// </summary>
        public override void Copy(Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);
            NeighbourRecruitment neighbourRecruitmentToCopy = ownerToCopy as NeighbourRecruitment;
            // Appending the instance ID gives the copy a name distinct from its source.
            name = neighbourRecruitmentToCopy.name + GetInstanceID();

            recruitmentSettings = neighbourRecruitmentToCopy.recruitmentSettings;

            femaleRecruitmentSlot = neighbourRecruitmentToCopy.femaleRecruitmentSlot;
            maleRecruitmentSlot = neighbourRecruitmentToCopy.maleRecruitmentSlot;

            needThreshold = neighbourRecruitmentToCopy.needThreshold;
        }

        /// <summary>
        /// Raises the static event with the new count; for example, 2 becomes 3 and listeners
        /// receive 3.
        /// </summary>
        public void IncreaseUsesCount()
        {
            UsesCount++;
            OnNeighbourRecruited?.Invoke(UsesCount);
        }

        /// <summary>
        /// Builds the runtime state. The settings are initialised first because ResetCooldown reads
        /// cooldown values from their formulas.
        /// </summary>
        public override void Init(ISerializedData serializedData = null)
        {
            base.Init(serializedData);
            
            TPSingleton<SceneLoader>.Instance.OnRestart -= StopTimers;
            
            RecruitmentSettings.Init();
            
            // Each runtime slot is created empty, filled from its serialized template with Copy,
            // then initialised. The subscriptions below attach to these runtime slots.
            FemaleRecruitmentSlot = new Neighbour.RecruitmentSlot(null);
            FemaleRecruitmentSlot.Copy(femaleRecruitmentSlot);
            FemaleRecruitmentSlot.Init();
            
            MaleRecruitmentSlot = new Neighbour.RecruitmentSlot(null);
            MaleRecruitmentSlot.Copy(maleRecruitmentSlot);
            MaleRecruitmentSlot.Init();

            if (FemaleRecruitmentSlot != null)
                FemaleRecruitmentSlot.OnNeighbourRecruited += CheckOnNeighbourRecruited;
            
            if (MaleRecruitmentSlot != null)
                MaleRecruitmentSlot.OnNeighbourRecruited += CheckOnNeighbourRecruited;
            
            //No save
            if (serializedData == null)
            {
                // Fresh start: each slot takes the first pool neighbour that has a villager the
                // slot can populate.
                FemaleRecruitmentSlot.ChangeNeighbour( TPSingleton<NeighbourhoodManager>.Instance.NeighbourOwner.RecruitmentPool.Neighbours.Find(neighbour => neighbour.Villager != null && FemaleRecruitmentSlot.CanPopulate(neighbour.Villager)));
                MaleRecruitmentSlot.ChangeNeighbour(TPSingleton<NeighbourhoodManager>.Instance.NeighbourOwner.RecruitmentPool.Neighbours.Find(neighbour => neighbour.Villager != null && MaleRecruitmentSlot.CanPopulate(neighbour.Villager)));
                UsesCount = 0;
                
                // First cooldown: recruitment stays closed for the fixed first-cooldown duration
                // instead of the formula value, and the proposal timer is reset as well.
                ResetCooldown(false, false,true);
                StartTimers();
            }

            // CheckOnRestart removes itself when it runs, so each subscription stops the timers
            // once.
            TPSingleton<SceneLoader>.Instance.OnRestart += CheckOnRestart;
            
        }
        
        /// <summary>
        /// Subscribes UpdateTimers to days passing. The AreTimersActive guard stops a second call
        /// from adding the handler again unless forceStart is set. The flag becomes true even when
        /// no TimeManager exists, in which case no handler is attached.
        /// </summary>
        protected void StartTimers(bool forceStart = false)
        {
            if (!forceStart && AreTimersActive) return;
            
            if (TPSingleton<TimeManager>.Exist())
                TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed += UpdateTimers;

            AreTimersActive = true;
        }
        
        /// <summary>
        /// Detaches UpdateTimers and clears the flag. Does nothing when the timers are already
        /// stopped.
        /// </summary>
        protected void StopTimers()
        {
            if (!AreTimersActive) return;
            
            if (TPSingleton<TimeManager>.Exist())
                TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= UpdateTimers;

            AreTimersActive = false;
        }
        
        /// <summary>
        /// Opens or closes recruitment with a new cooldown. isFirstCooldown overrides
        /// isRecruitmentAvailable and forces recruitment closed.
        /// </summary>
        protected void ResetCooldown(bool isRecruitmentAvailable, bool resetSlots = false,bool isFirstCooldown = false)   
        {
            // Every cooldown reset also restarts the proposal timer, so each open period begins
            // with a full proposal duration.
            ResetNewProposalTimer(false);

            if (!isFirstCooldown) 
            {
                // The regular cooldown comes from the formula evaluated at this moment, floored to
                // whole days.
                RecruitmentCooldown = RecruitmentSettings.CooldownSetting.GetCooldownValue();
                IsRecruitmentAvailable = isRecruitmentAvailable;
            }
            else
            {
                RecruitmentCooldown = RecruitmentSettings.CooldownSetting.GetFirstCooldownValue();
                IsRecruitmentAvailable = false;
            }
            
            
            
            // Slot neighbours are flagged for reset whether recruitment opens or closes.
            // resetSlots also resets them right away, after listeners have been notified.
            SetNeighbourSlotsMustBeReset(true);
            OnRecruitmentAvailableChanged.Invoke();

            if (resetSlots)
                ResetNeighbourSlots();
        }
        
        /// <summary>
        /// Restarts the proposal countdown from the fixed setting. resetSlots also resets the slot
        /// neighbours immediately.
        /// </summary>
        protected void ResetNewProposalTimer(bool resetSlots)
        {
            NewProposalTimer = RecruitmentSettings.CooldownSetting.GetNewRecruitmentProposalTimer();
            
            if (resetSlots)
                ResetNeighbourSlots();
        }

        /// <summary>
        /// The null-conditional calls skip a slot that holds no neighbour.
        /// </summary>
        protected void ResetNeighbourSlots()
        {
            FemaleRecruitmentSlot.Neighbour?.Reset();
            MaleRecruitmentSlot.Neighbour?.Reset();
        }
        
        /// <summary>
        /// Sets the must-be-reset flag on each slot's recruitment neighbour, skipping slots that
        /// have none.
        /// </summary>
        protected void SetNeighbourSlotsMustBeReset(bool mustBeReset)
        {
            FemaleRecruitmentSlot.RecruitmentNeighbour?.ChangeMustBeReset(mustBeReset);
            MaleRecruitmentSlot.RecruitmentNeighbour?.ChangeMustBeReset(mustBeReset);
        }
        
        /// <summary>
        /// Handler for days passing in TimeManager. Each call moves only one of the two countdowns,
        /// chosen by IsRecruitmentAvailable.
        /// </summary>
        protected void UpdateTimers(int daysPassed)
        {
            if (IsRecruitmentAvailable)
            {
                // Example: a NewProposalTimer of 5 with 7 days passed gives -2, which is at or
                // below 0. A new timer is taken from the setting and the slots are flagged for a
                // fresh proposal, while recruitment stays open.
                NewProposalTimer -= daysPassed;
                
                if (NewProposalTimer <= 0)
                {
                    //Reset nouvelle proposition
                    ResetNewProposalTimer(false);
                    SetNeighbourSlotsMustBeReset(true);
                    OnNewProposalTimerEnded.Invoke();
                }
            }
            else
            {
                // Example: a cooldown of 3 with 3 days passed gives 0, so ResetCooldown(true)
                // opens recruitment with a new formula cooldown and a fresh proposal timer.
                RecruitmentCooldown -= daysPassed;

                if (RecruitmentCooldown <= 0)
                {
                    ResetCooldown(true, false);
                }
            }
        }

        /// <summary>
        /// A recruit from either slot closes recruitment and starts the regular formula cooldown.
        /// </summary>
        protected void CheckOnNeighbourRecruited()
        {
            ResetCooldown(false,false);
        }
        
        /// <summary>
        /// Detaches the slot handlers that Init attached.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (FemaleRecruitmentSlot != null)
                FemaleRecruitmentSlot.OnNeighbourRecruited -= CheckOnNeighbourRecruited;
            if (MaleRecruitmentSlot != null)
                MaleRecruitmentSlot.OnNeighbourRecruited -= CheckOnNeighbourRecruited;
        }

        
        /// <summary>
        /// Stops the day countdowns when the scene restarts. It unsubscribes itself first, so each
        /// subscription runs it only once.
        /// </summary>
        private void CheckOnRestart()
        {
            TPSingleton<SceneLoader>.Instance.OnRestart -= CheckOnRestart;

            StopTimers();
        }

        /// <summary>
        /// Debug command on the manager's recruitment instance. It rejects values at or below 0 and
        /// sets the cooldown without raising any event.
        /// </summary>
        [DevConsoleCommand("RecruitmentSetCooldown", Options = DevConsoleCommandOptions.Debug)]
        public static void DBG_RecruitmentSetCooldown(int newCooldown = 3)
        {
            if (newCooldown <= 0)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsoleError("Can't set new cooldown <= 0.");
                return;
            }
            
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.RecruitmentCooldown = newCooldown;
        }
        
        /// <summary>
        /// Same check as the cooldown command, applied to the proposal countdown.
        /// </summary>
        [DevConsoleCommand("RecruitmentSetProposalTimer", Options = DevConsoleCommandOptions.Debug)]
        public static void DBG_RecruitmentSetProposalTimer(int newProposalTimer = 3)
        {
            if (newProposalTimer <= 0)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsoleError("Can't set new proposal timer <= 0.");
                return;
            }
            
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.NewProposalTimer = newProposalTimer;
        }

        /// <summary>
        /// Resets the slot neighbours immediately and leaves the timers alone.
        /// </summary>
        [DevConsoleCommand("RecruitmentResetSlots", Options = DevConsoleCommandOptions.Debug)]
        public static void DBG_RecruitmentResetSlots()
        {
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.ResetNeighbourSlots();
        }

        /// <summary>
        /// Restores the flags, both countdowns, UsesCount and both slots, then restarts the timers.
        /// The runtime slots must already exist, and only Init creates them.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            NeighbourRecruitmentSerialized neighbourRecruitmentSerialized = serializedData as NeighbourRecruitmentSerialized;
            
            IsAccessibleToPlayer = neighbourRecruitmentSerialized.IsAccessibleToPlayerSerialized;
            
            // Load Recruit Characteristics
            IsRecruitmentAvailable = neighbourRecruitmentSerialized.IsRecruitmentAvailable;
            RecruitmentCooldown = neighbourRecruitmentSerialized.RecruitmentCooldown;
            NewProposalTimer = neighbourRecruitmentSerialized.NewProposalTimer;

            UsesCount = neighbourRecruitmentSerialized.UsesCount;
            
            // LOAD THE 2 NEIGHBOUR RECRUITMENT SLOTS
            FemaleRecruitmentSlot.Deserialize(neighbourRecruitmentSerialized.FemaleSlotSerialized);
            MaleRecruitmentSlot.Deserialize(neighbourRecruitmentSerialized.MaleSlotSerialized);
            
            // RESTART TIMERS
            StartTimers();
        }

        /// <summary>
        /// Snapshot that Deserialize reads back. Each slot serializes itself, and the result is
        /// cast to RecruitmentSlotSerialized.
        /// </summary>
        public ISerializedData Serialize()
        {
            return new NeighbourRecruitmentSerialized
            {
                IsAccessibleToPlayerSerialized = IsAccessibleToPlayer, 
                
                // DATA FO TIMING
                IsRecruitmentAvailable = IsRecruitmentAvailable,
                NewProposalTimer = NewProposalTimer,
                RecruitmentCooldown = RecruitmentCooldown,

                UsesCount = UsesCount,
                
                // DATA OF RECRUITMENT SLOTS
                FemaleSlotSerialized = FemaleRecruitmentSlot.Serialize() as Neighbour.RecruitmentSlot.RecruitmentSlotSerialized,
                MaleSlotSerialized = MaleRecruitmentSlot.Serialize() as Neighbour.RecruitmentSlot.RecruitmentSlotSerialized
            };
        }
        
        
        /// <summary>
        /// Save data for one recruitment instance, holding the values that Serialize writes and
        /// Deserialize reads.
        /// </summary>
        [System.Serializable]
        public class NeighbourRecruitmentSerialized : ISerializedData
        {
            public bool IsAccessibleToPlayerSerialized { get; set; }
            
            public bool IsRecruitmentAvailable { get; set; }
            
            public int NewProposalTimer { get; set; }
            
            public int RecruitmentCooldown { get; set; }
            public int UsesCount { get; set; }
            public Neighbour.RecruitmentSlot.RecruitmentSlotSerialized FemaleSlotSerialized { get; set; }

            public Neighbour.RecruitmentSlot.RecruitmentSlotSerialized MaleSlotSerialized { get; set; }
        }

        

    }
    
    

}
