/*
 * Holds a prospective villager built from a pattern asset and counts down the days until that
 * villager should be regenerated. Init builds the villager, either fresh or from save data, and
 * starts the countdown. The countdown is a subscription to the time manager's day-passed event,
 * and it ends once the count reaches zero, leaving MustBeReset true until Reset runs. Recruit
 * hands the current villager to the town and regenerates this neighbour at once. ResetTimerActive
 * mirrors whether the subscription is held, and all subscribing and unsubscribing goes through
 * ResumeUpdating and StopUpdating.
 */
namespace Kingdom.Run.Neighbourhood.Neighbour
{
    using System;
    using Framework.Save;
    using Kingdom.Run.Timing;
    using Kingdom.Run.Town;
    using Kingdom.Run.Tutorial;
    using Kingdom.Run.Villager;
    using Sirenix.OdinInspector;
    using TPLib;
    using TPLib.Log;
    using UnityEngine;

    [CreateAssetMenu(fileName = "Neighbour 01", menuName = "Kingdom/Neighbourhood/Neighbour/New Neighbour", order = 0)]
    public class Neighbour : SerializedScriptableObject, ISerializable
    {
        /// <summary>
        /// Events start with an empty delegate so they can be raised without a null check.
        /// </summary>
        public event System.Action OnRecruited = delegate ()
        {
        };

        public event System.Action OnResetted = delegate ()
        {
        };

        public static event Action<Villager> OnNeighbourRecruited = delegate (Villager a)
        {
        };

        [SerializeField]
        private Villager villagerPattern = null;

        [SerializeField]
        [Tooltip("Amount of days before a neighbour's reset")]
        private Vector2Int countdownRange = new Vector2Int(0, 10000);

        public Villager Villager { get; private set; } = null;
        public Vector2Int CountdownRange => this.countdownRange;
        public int RemainingTimeBeforeReset { get; protected set; } = 0;
        public bool ResetTimerActive { get; protected set; } = false;
        public virtual bool CountdownRangeVisible => true;
        public virtual bool MustBeReset => this.RemainingTimeBeforeReset <= 0;
        public virtual Neighbour NewInstance => ScriptableObject.CreateInstance<Neighbour>();
        public virtual bool CanBePicked => true;

        /// <summary>
        /// Integer Random.Range excludes the maximum: (2, 5) yields 2, 3 or 4, and the default (0,
        /// 10000) yields 0 to 9999.
        /// </summary>
        public int GetRandomCountdown()
        {
            return UnityEngine.Random.Range(this.countdownRange.x, this.countdownRange.y);
        }

        /// <summary>
        /// Copies configuration only, not the villager or the countdown; Init must follow to build
        /// those.
        /// </summary>
        public void Copy(Neighbour neighbourToCopy)
        {
            this.villagerPattern = neighbourToCopy.villagerPattern;
            this.countdownRange = neighbourToCopy.countdownRange;
        }

        public void Init(NeighbourSerialized neighbourSave = null)
        {
            // Drops any existing subscription first, so reinitialising never leaves two handlers
            // decrementing the same counter.
            this.StopUpdating();

            if (neighbourSave != null)
            {
                this.RemainingTimeBeforeReset = neighbourSave.RemainingTimeBeforeReset;
                this.ResetTimerActive = neighbourSave.ResetTimeActive;

                this.Villager = ScriptableObject.CreateInstance<Villager>();
                this.Villager.Copy(this.villagerPattern);
                this.Villager.Init(neighbourSave.VillagerSerialized);
                this.Villager.ChangeNeighbour(this);

                // forceResume is needed here: ResetTimerActive was just restored as true, so a
                // plain call would return early without subscribing.
                if (this.ResetTimerActive)
                {
                    this.ResumeUpdating(true);
                }
            }
            else
            {
                this.Villager = ScriptableObject.CreateInstance<Villager>();
                this.Villager.Copy(this.villagerPattern);
                this.Villager.Init();
                this.Villager.ChangeNeighbour(this);

                this.ResetRemainingDays();
                this.ResumeUpdating(false);
            }

            TPSingleton<NeighbourhoodManager>.Instance.NeighbourOwner.Log("Generate new neighbour: " + this.Villager.Id, CLogLevel.Log);
        }

        public Villager Recruit()
        {
            this.StopUpdating();

            // The old villager is kept before Init replaces it, then unlinked so that only the new
            // villager points to this neighbour.
            Villager villager = this.Villager;
            this.Init();
            villager.ChangeNeighbour(null);

            TPSingleton<TownManager>.Instance.VillagerOwner.WelcomeNeighbourAsVillager(villager);
            // The instance event fires before the static one that carries the recruited villager.
            this.OnRecruited();
            OnNeighbourRecruited(villager);
            return villager;
        }

        public void Reset()
        {
            this.StopUpdating();

            // The same villager object is kept and reset, rather than replaced as in Init.
            this.Villager.Reset();

            this.ResetRemainingDays();
            this.ResumeUpdating(false);

            this.OnResetted();
        }

        public void SetResetTimerActive(bool isActive)
        {
            // Repeated calls with the same state do nothing, so the event is never subscribed
            // twice.
            if (this.ResetTimerActive == isActive)
            {
                return;
            }

            if (isActive)
            {
                this.ResumeUpdating();
            }
            else
            {
                this.StopUpdating();
            }
        }

        protected void ResetRemainingDays()
        {
            this.RemainingTimeBeforeReset = this.GetRandomCountdown();
        }

        protected virtual void ResumeUpdating(bool forceResume = false)
        {
            // The flag is set even without a time manager, in which case no days are counted.
            if (!forceResume && this.ResetTimerActive)
            {
                return;
            }

            if (TPSingleton<TimeManager>.Exist())
            {
                TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed += this.UpdateRemainingDays;
            }

            this.ResetTimerActive = true;
        }

        protected virtual void StopUpdating(bool forceStop = false)
        {
            // Unsubscribing is skipped when the time manager no longer exists.
            if (!forceStop && !this.ResetTimerActive)
            {
                return;
            }

            if (TPSingleton<TimeManager>.Exist())
            {
                TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= this.UpdateRemainingDays;
            }

            this.ResetTimerActive = false;
        }

        protected virtual void UpdateRemainingDays(int daysPassed)
        {
            // Example: 3 days left and 5 passing gives -2 and stops the countdown; the value then
            // stays at or below zero until ResetRemainingDays runs.
            this.RemainingTimeBeforeReset -= daysPassed;
            if (this.RemainingTimeBeforeReset <= 0)
            {
                this.StopUpdating();
            }
        }

        protected void OnDestroy()
        {
            this.StopUpdating();
        }

        /// <summary>
        /// Serialize the structure to a savable data container
        /// </summary>
        public virtual ISerializedData Serialize()
        {
            // The pattern is stored by identifier and resolved again on load; the villager's state
            // is nested in its own serialized form.
            return new NeighbourSerialized
            {
                VillagerPatternId = this.villagerPattern.IdentifierId,
                CountdownRange = this.CountdownRange,
                RemainingTimeBeforeReset = this.RemainingTimeBeforeReset,
                ResetTimeActive = this.ResetTimerActive,
                VillagerSerialized = this.Villager.Serialize() as Villager.VillagerSerialized,
            };
        }

        /// <summary>
        /// Deserialize a savable data container to the structure
        /// </summary>
        /// <param name="serializedData">The savable data container</param>
        public virtual void Deserialize(ISerializedData serializedData)
        {
            var neighbourSerialized = serializedData as NeighbourSerialized;

            this.countdownRange = neighbourSerialized.CountdownRange;
            // Resolves the pattern from the neighbourhood manager's villager item list, so that
            // manager must exist before loading.
            this.villagerPattern = TPSingleton<NeighbourhoodManager>.Instance.NeighbourOwner.NeighboursVillagerItems.GetItem(neighbourSerialized.VillagerPatternId);

            this.Copy(this);
            this.Init(neighbourSerialized);
        }

        /// <summary>
        /// Wrapper for the serialization of ISerializable
        /// </summary>
        public class NeighbourSerialized : ISerializedData
        {
            public string VillagerPatternId { get; set; }

            public Vector2Int CountdownRange { get; set; }

            public int RemainingTimeBeforeReset { get; set; }

            public bool ResetTimeActive { get; set; }

            public Villager.VillagerSerialized VillagerSerialized { get; set; }

            /// <summary>
            /// Creates the neighbour type matching this save data; subclasses override it to return
            /// their own type.
            /// </summary>
            public virtual Neighbour CreateInstance()
            {
                return ScriptableObject.CreateInstance<Neighbour>();
            }
        }

    }
}
