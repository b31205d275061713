/*
 * Runs a noble building's timed production. Once every worker slot is filled and enough attendees
 * sit in the attendee slots, TryStartProduction applies the production conditions and starts a
 * gauge, which UpdateGaugeToday advances on TimeManager's day ticks. When the gauge reaches
 * GaugeCompleteTime, the workers switch to the building's main class, the production effects fire,
 * attendees are redrawn, and production stops until it is started again. Changes to worker slots
 * or to the villager list stop production or refill attendees. A shared produce event feeds the
 * prestige total, and dev console commands and save data expose the same state.
 */
using Kingdom.Run.Building.BuildingPopup;
using Kingdom.Run.Building.BuildingProduction;
using System;
using System.Collections.Generic;
using System.Linq;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using TPLib.Log;
using Framework.Save;
using Sirenix.Utilities;
using UnityEngine;
using Kingdom.Run.Town;
using FMODUnity;
using Kingdom.Run.Resource;
using Kingdom.Application.Generic;
using Kingdom.Run.Villager;
using Kingdom.Run.Timing;

namespace Kingdom.Run.Building
{
    [CreateAssetMenu(fileName = "Noble Building 01", menuName = "Kingdom/Building/New NobleBuilding", order = 0)]
    public class NobleBuilding : Building, Framework.Save.ISerializable
    {
        /// <summary>
        /// Template slots set in the asset; they are only read as templates here, and Init builds
        /// the per-instance copies in AttendeeSlots.
        /// </summary>
        [SerializeField]
        AttendeeSlot[] refAttendeeSlots;
        public AttendeeSlot[] AttendeeSlots { get; protected set; }
        public int MaxAttendeesCount => AttendeeSlots.Length;
        public int CurrentGaugeTime { get; protected set; }
        public int GaugeCompleteTime { get; protected set; }
        public bool IsProducing { get; protected set; }
        /// <summary>
        /// The slot passed to conditions, production time and production effects: the first slot
        /// holding a villager, or slot 0 when none is occupied; the result is null if the chosen
        /// slot is not a WorkerSlot.
        /// </summary>
        public WorkerSlot UsedWorkerSlot => BuildingSlots.FirstOrDefault(slot => slot.Villager != null) as WorkerSlot ?? BuildingSlots[0] as WorkerSlot;
        /// <summary>
        /// Shared by all instances and filled by Init with one entry per Id; the console converters
        /// use it to pick noble buildings out of BuildingOwner.Buildings.
        /// </summary>
        public static List<string> NobleIds { get; set; } = new List<string>();
        public int TotalPrestigeProduced { get; protected set; }

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised with no subscribers; the
        /// instance events are invoked without a null check on that basis.
        /// </summary>
        public static event Action<NobleBuilding> OnNobleProductionStarted = (NobleBuilding _) => { };
        public static event Action<NobleBuilding> OnNobleProductionStopped = (NobleBuilding _) => { };
        public event Action OnProductionStarted = () => { };
        public event Action OnProductionStopped = () => { };
        public event Action OnGaugeCompleted = () => { };
        public event Action<float> OnGaugeTimeChanged = (_) => { };
        public event Action OnOneAttendeeSlotChanged = () => { };

        /// <summary>
        /// Villagers that FindAttendees found eligible; PopulateAttendeeSlots consumes them and
        /// clears the list afterwards.
        /// </summary>
        List<Villager.Villager> potentialAttendees = new List<Villager.Villager>();


        #region Init
        /// <summary>
        /// Shares the template attendee slot array by reference; buildingToCopy must be a
        /// NobleBuilding, otherwise the cast yields null.
        /// </summary>
        public override void Copy(Building buildingToCopy)
        {
            base.Copy(buildingToCopy);

            NobleBuilding castedBuildingToCopy = buildingToCopy as NobleBuilding;
            this.refAttendeeSlots = castedBuildingToCopy.refAttendeeSlots;
        }

        public override Building CreateInstance()
        {
            return ScriptableObject.CreateInstance<NobleBuilding>();
        }

        public override void Init()
        {
            base.Init();

            // Guarded so that initializing the same Id again adds no duplicate.
            if (!NobleIds.Contains(Id))
                NobleIds.Add(Id);

            // Each instance gets its own slots, copied from the templates and initialized, and
            // every slot change is relayed as OnOneAttendeeSlotChanged.
            AttendeeSlots = new AttendeeSlot[refAttendeeSlots.Length];
            for (int i = 0; i < refAttendeeSlots.Length; i++)
            {
                AttendeeSlots[i] = new AttendeeSlot();
                AttendeeSlots[i].Copy(refAttendeeSlots[i]);
                AttendeeSlots[i].Init();
                AttendeeSlots[i].OnSlotChanged += TriggerOneAttendeeSlotChanged;
            }

            // Starts with an empty gauge and raises OnGaugeTimeChanged with 0 right away.
            CurrentGaugeTime = 0;
            TriggerOnGaugeTimeChanged();

            // These subscriptions last until CheckOnRestart removes them; TimeManager's day count
            // drives the gauge through UpdateGaugeToday.
            OnOneWorkerSlotChanged += CheckOnOneWorkerSlotChanged;
            TownManager.Instance.VillagerOwner.OnVillagerListChanged += CheckOnVillagersListChanged;
            TimeManager.Instance.OnAmountOfDaysPassed += UpdateGaugeToday;

            // Subscribes to a shared produce effect, so UpdateTotalProduction only counts the
            // prestige amounts tied to this building's workers.
            BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.OnWorkerResourcesProduced += UpdateTotalProduction;
        }

        #endregion

        #region Start Production

        /// <summary>
        /// Verify if we can produce.
        /// </summary>
        /// <param name="resultMessage">Error message if producing isn't possible</param>
        public bool CanStartProduction(out string resultMessage)
        {
            // Checks run in order and the first failure sets the message: workers first, then
            // attendees, then production conditions.
            if (!HasAllWorkers())
            {
                resultMessage = "Failed to start the noble production of " + Id + " because all worker slots should be filled.";
                return false;
            }

            // Attendees already seated are enough. Otherwise the check falls back to the candidate
            // list and searches once if it is short, which leaves potentialAttendees filled for
            // TryStartProduction to seat.
            if (!HasEnoughAttendees())
            {
                if (!HasEnoughPotentialAttendees())
                {
                    // try to find some attendee before abort
                    FindAttendees();
                }

                if (!HasEnoughPotentialAttendees())
                {
                    resultMessage = "Failed to start the noble production of " + Id + " there is not enough villagers to fill the attendees slots.";
                    return false;
                }
            }

            // if more conditions, check if there is enough resources for them
            if (BuildingEffects.HasConditions &&
                !BuildingEffects.ProductionsEffects.ProductionConditions.CanProduce(UsedWorkerSlot))
            {
                resultMessage = "Failed to start the noble production of " + Id + " because the production conditions are not met.";
                return false;
            }

            resultMessage = "Succeed to start the noble production of " + Id + ".";
            return true;
        }

        /// <summary>
        /// Refuses while already producing, then runs CanStartProduction, seats attendees if the
        /// slots are short, applies conditions, computes GaugeCompleteTime and raises the instance
        /// and static start events.
        /// </summary>
        public virtual bool TryStartProduction(out string resultMessage)
        {
            if (IsProducing)
            {
                resultMessage = "Failed to start the noble production of " + Id + " because it is already producing.";
                return false;
            }

            if (!CanStartProduction(out resultMessage))
                return false;

            // Relies on potentialAttendees being left filled by CanStartProduction; the slots are
            // cleared and redrawn from that list.
            if (!HasEnoughAttendees())
            {
                PopulateAttendeeSlots();
            }

            // A failure to apply the conditions is only logged; production still starts.
            if (!BuildingEffects.TryApplyConditions(UsedWorkerSlot))
                TownManager.Instance.BuildingOwner.LogWarning(Id + " failed to apply its conditions after starting the production, it should not be possible.");

            // The gauge length is computed from the worker slot in use at the moment of the start.
            InitGaugeTime();
            IsProducing = true;
            OnProductionStarted();

            OnNobleProductionStarted?.Invoke(this);

            return true;
        }
        #endregion

        #region Update
        /// <summary>
        /// The gauge advances only while the building is built and producing; subclasses can add
        /// conditions.
        /// </summary>
        protected virtual bool CanFillGauge()
        {
            return IsBuilt && IsProducing;
        }

        /// <summary>
        /// Dependes too much of the villager's class System, override is virtual
        /// </summary>
        protected virtual void InitGaugeTime()
        {
            GaugeCompleteTime = BuildingEffects.ProductionsEffects.GetFinalTimeToProduce(UsedWorkerSlot);
        }
        #endregion

        #region Attendees


        /// <summary>
        /// Candidates are living villagers that the first attendee slot accepts and that sit in no
        /// building slot. AttendeeSlots[0] decides for every slot, so at least one attendee slot
        /// must exist. The list is replaced on every call.
        /// </summary>
        protected virtual void FindAttendees()
        {
            // Get all villagers that can be attendees
            if (potentialAttendees == null)
                potentialAttendees = new List<Villager.Villager>();
            else
                potentialAttendees.Clear();

            potentialAttendees = TownManager.Instance.VillagerOwner.LivingVillagers
                .Where(villager => AttendeeSlots[0].CanPopulate(villager) && BuildingSlots.FirstOrDefault(slot => slot.Villager == villager) == null).ToList();
        }

        /// <summary>
        /// Empties every attendee slot, shuffles the candidates, then fills slots from index 0
        /// upward with no gaps. The first AttendeeNecessarySlotsCount slots always take the next
        /// candidate. Each later index i rolls against GetOtherWorkersChance(i - necessary count).
        /// Example with 4 slots, 2 necessary and 3 candidates: slots 0 and 1 are filled; at i = 2 a
        /// successful roll fills slot 2, and at i = 3 no candidate is left.
        /// </summary>
        protected virtual void PopulateAttendeeSlots()
        {
            AttendeeSlots.ForEach(slot => slot.ChangeVillager(null));

            potentialAttendees.Shuffle();

            int countPopulated = 0;
            for (int i = 0; i < AttendeeSlots.Length; i++)
            {
                if (countPopulated < SettingsLinker.Instance.BuildingGlobalSettings.AttendeeNecessarySlotsCount)
                {
                    // With fewer candidates than necessary slots, the remaining necessary slots
                    // are set to null.
                    AttendeeSlots[countPopulated].ChangeVillager((countPopulated < potentialAttendees.Count) ? potentialAttendees[countPopulated] : null);

                    countPopulated++;
                }
                else
                {
                    float currentChance = SettingsLinker.Instance.BuildingGlobalSettings.GetOtherWorkersChance(i - SettingsLinker.Instance.BuildingGlobalSettings.AttendeeNecessarySlotsCount);
                    if (countPopulated < potentialAttendees.Count && UnityEngine.Random.value <= currentChance)
                    {
                        AttendeeSlots[countPopulated].ChangeVillager(potentialAttendees[countPopulated]);

                        countPopulated++;
                    }
                }
            }

            // Candidates are consumed here, so HasEnoughPotentialAttendees stays false until
            // FindAttendees runs again, unless the necessary count is 0.
            potentialAttendees.Clear();
        }

        /// <summary>
        /// Appends the seated attendees to the villagers returned by the base building.
        /// </summary>
        public override List<Villager.Villager> GetAllVillagers()
        {
            List<Villager.Villager> allVillagers = base.GetAllVillagers();
            allVillagers.AddRange(GetAttendees());
            return allVillagers;
        }

        public List<Villager.Villager> GetAttendees()
        {
            return AttendeeSlots.Select(slot => slot.Villager).Where(villager => villager != null).ToList();
        }

        public bool HasEnoughAttendees()
        {
            // Counts only occupied attendee slots against the necessary count from the global
            // building settings.
            return GetAttendees().Count >= SettingsLinker.Instance.BuildingGlobalSettings.AttendeeNecessarySlotsCount;
        }

        public bool HasEnoughPotentialAttendees()
        {
            return potentialAttendees.Count >= SettingsLinker.Instance.BuildingGlobalSettings.AttendeeNecessarySlotsCount;
        }

        public bool HasAllWorkers()
        {
            // True when no building slot is empty, including when there are no slots at all.
            return BuildingSlots.FirstOrDefault(slot => slot.Villager == null) == null;
        }
        #endregion

        #region Gauge
        /// <summary>
        /// Runs in this order: workers switch to the main class, production effects fire with the
        /// used worker slot, then attendees are searched and redrawn for the next round.
        /// </summary>
        protected virtual void TriggerGaugeEffect()
        {
            TownManager.Instance.BuildingOwner.Log(Id + " just TriggerGaugeEffect().");
            // Change the worker Class after completing the gauge
            if (BuildingProfile.BuildingMainClass != null)
                BuildingSlots.ForEach(slot =>
                {
                    // Looks up the class by the main class Id in each worker's own class owner;
                    // the null-conditional skips empty slots.
                    slot.Villager?.ClassesOwner.ChangeCurrentClass(slot.Villager.ClassesOwner.GetClassById(BuildingProfile.BuildingMainClass.Id));
                });

            // New resources for the town
            BuildingEffects.TriggerProductionEffects(UsedWorkerSlot, true);

            // update Attendees
            FindAndTryPopulateAttendees();
        }

        /// <summary>
        /// Raises the gauge event with the day count converted to float.
        /// </summary>
        protected void TriggerOnGaugeTimeChanged()
        {
            OnGaugeTimeChanged(CurrentGaugeTime);
        }

        protected void TriggerOneAttendeeSlotChanged()
        {
            OnOneAttendeeSlotChanged();
        }

        #endregion
        #region Events
        /// <summary>
        /// Removes the subscriptions made in Init and the restart handler itself, so the singletons
        /// stop calling into this instance after a restart.
        /// </summary>
        protected override void CheckOnRestart()
        {
            base.CheckOnRestart();

            SceneLoader.Instance.OnRestart -= CheckOnRestart;
            OnOneWorkerSlotChanged -= CheckOnOneWorkerSlotChanged;
            TownManager.Instance.VillagerOwner.OnVillagerListChanged -= CheckOnVillagersListChanged;
            TimeManager.Instance.OnAmountOfDaysPassed -= UpdateGaugeToday;
            BuildingEffects.ProductionsEffects.ResourceProduction.ProduceEffect.OnWorkerResourcesProduced -= UpdateTotalProduction;
        }

        /// <summary>
        /// Adds the elapsed days to the gauge. On reaching GaugeCompleteTime the effect runs,
        /// production stops and the gauge resets to 0, dropping any overshoot. Example: with a
        /// complete time of 5 and a gauge of 3, after 3 days the gauge is 6, which is at least 5,
        /// so the effect runs and the gauge shows 0. Completion raises OnGaugeCompleted but not the
        /// stop events, and TryStartProduction must be called again to continue.
        /// </summary>
        protected virtual void UpdateGaugeToday(int daysPassed)
        {
            if (!CanFillGauge())
                return;

            CurrentGaugeTime += daysPassed;

            if (CurrentGaugeTime >= GaugeCompleteTime)
            {
                TriggerGaugeEffect();
                IsProducing = false;

                // reset gauge
                CurrentGaugeTime = 0;
                InitGaugeTime();

                OnGaugeCompleted();
            }
            TriggerOnGaugeTimeChanged();
        }

        /// <summary>
        /// While producing, production stops only when every worker slot is empty; a partial
        /// departure keeps it running. Whether producing or not, once all worker slots are filled
        /// and attendees are short, it searches for attendees and seats them.
        /// </summary>
        protected virtual void CheckOnOneWorkerSlotChanged()
        {
            // if a worker left, stop the production
            if (IsProducing)
            {
                if (BuildingSlots.FirstOrDefault(slot => slot.Villager != null) == null)
                {
                    StopProduction();
                    return;
                }
            }

            // If they are all filled and we are missing attendees, try to find some
            if (!HasAllWorkers() || HasEnoughAttendees())
                return;

            // Fill AttendeeSlots if they are not
            if (!HasEnoughAttendees())
            {
                FindAndTryPopulateAttendees();
            }
        }

        /// <summary>
        /// A change to the villager list refills attendees only when the building is idle, fully
        /// staffed and short of attendees.
        /// </summary>
        protected virtual void CheckOnVillagersListChanged()
        {
            if (!IsProducing && HasAllWorkers() && !HasEnoughAttendees())
            {
                FindAndTryPopulateAttendees();
            }
        }

        /// <summary>
        /// Seats attendees only when there are enough candidates; otherwise the slots are left as
        /// they were.
        /// </summary>
        protected virtual void FindAndTryPopulateAttendees()
        {
            FindAttendees();

            if (HasEnoughPotentialAttendees())
                PopulateAttendeeSlots();
        }

        /// <summary>
        /// Resets the gauge, recomputes its length, and raises the gauge event and both stop
        /// events.
        /// </summary>
        protected virtual void StopProduction()
        {
            IsProducing = false;

            // reset gauge
            CurrentGaugeTime = 0;
            InitGaugeTime();
            TriggerOnGaugeTimeChanged();

            OnProductionStopped();

            OnNobleProductionStopped?.Invoke(this);
        }

        /// <summary>
        /// Adds to the total only for workers in this building's slots, and only the amounts whose
        /// resource Id equals the prestige constant.
        /// </summary>
        private void UpdateTotalProduction(Villager.Villager worker, ResourceAmount[] resourceAmounts)
        {
            if (worker == null || !BuildingSlots.Any(slot => slot.Villager == worker))
                return;

            foreach(ResourceAmount ra in resourceAmounts)
            {
                if(ra.Resource.Id == Constants.PrestigeName)
                    TotalPrestigeProduced += ra.Amount;
            }
        }

        #endregion

        #region Cheat
        public static class Constants
        {
            public const string PrestigeName = "Prestige";
        }
        public class StringToNobleBuildingBuiltIdConverter : StringToStringCollectionEntryConverter
        {
            /// <summary>
            /// Lists the Ids of noble buildings that are built, rebuilt from
            /// BuildingOwner.Buildings on each access.
            /// </summary>
            protected override List<string> Entries => new List<string>(TownManager.Instance.BuildingOwner.Buildings.Where(x => NobleIds.Contains(x.Key) && x.Value.IsBuilt).Select(x => x.Key));
        }

        public class StringToNobleBuildingIdConverter : StringToStringCollectionEntryConverter
        {
            /// <summary>
            /// Same as above without the built filter; BuildingNobleBuildAnfFill uses it and builds
            /// the building itself.
            /// </summary>
            protected override List<string> Entries => new List<string>(TownManager.Instance.BuildingOwner.Buildings.Where(x => NobleIds.Contains(x.Key)).Select(x => x.Key));
        }

        /// <summary>
        /// Console command: rejects an empty Id or a building that is not noble, then logs the
        /// TryStartProduction message, as an error when the start fails.
        /// </summary>
        [DevConsoleCommand("BuildingNobleStartProd")]
        public static void DBG_BuildingNobleStartProd([StringConverter(typeof(StringToNobleBuildingBuiltIdConverter))] string buildingId)
        {
            if (buildingId == string.Empty)
            {
                DebugManager.Instance.LogDevConsoleError("The buildingId is empty => Abort.");
                return;
            }

            NobleBuilding neededBuilding = TownManager.Instance.BuildingOwner.GetBuildingById(buildingId) as NobleBuilding;
            if (neededBuilding == null)
            {
                DebugManager.Instance.LogDevConsoleError("The building " + buildingId + " does not exists or is not a noble building.");
                return;
            }

            if (neededBuilding.TryStartProduction(out string resultMessage))
            {
                DebugManager.Instance.LogDevConsole(resultMessage);
                return;
            }

            DebugManager.Instance.LogDevConsoleError(resultMessage);
        }

        /// <summary>
        /// Console command: builds the building, creates 10 adults and assigns the first 4 living
        /// villagers as workers; these are whoever comes first in LivingVillagers, not necessarily
        /// the new adults.
        /// </summary>
        [DevConsoleCommand("BuildingNobleBuildAnfFill")]
        public static void BuildingNobleBuildAnfFill([StringConverter(typeof(StringToNobleBuildingIdConverter))] string buildingId)
        {
            BuildingOwner.DBG_BuildBuilding(buildingId);
            VillagersOwner.DBG_CreateAdult(10);

            for (int i = 0; i < 4; i++)
            {
                BuildingOwner.DBG_BuildingAddWorker(buildingId, TownManager.Instance.VillagerOwner.LivingVillagers[i].Id, false);
            }
        }

        #endregion

        #region Save
        /// <summary>
        /// Save data adds the gauge, the producing flag and the prestige total to the base building
        /// data; GaugeCompleteTime is not stored.
        /// </summary>
        public class NobleBuildingSerialized : Building.BuildingSerialized
        {
            public int Gauge { get; set; }
            public bool IsProducing { get; set; }
            public int TotalPrestigeProduced { get; set; }
        }
        /// <summary>
        /// Expects a NobleBuildingSerialized. GaugeCompleteTime is recomputed from UsedWorkerSlot
        /// after the base data and the saved values are restored.
        /// </summary>
        public override void Deserialize(ISerializedData serializedData)
        {
            base.Deserialize(serializedData);

            NobleBuildingSerialized castedSerializedData = serializedData as NobleBuildingSerialized;

            CurrentGaugeTime = castedSerializedData.Gauge;
            IsProducing = castedSerializedData.IsProducing;
            TotalPrestigeProduced = castedSerializedData.TotalPrestigeProduced;

            InitGaugeTime();
        }

        /// <summary>
        /// Copies the base result's fields into the derived type one by one; only the base fields
        /// listed here are saved.
        /// </summary>
        public override ISerializedData Serialize()
        {
            BuildingSerialized basicBuildingSerialize = base.Serialize() as BuildingSerialized;
            return new NobleBuildingSerialized()
            {
                Gauge = CurrentGaugeTime,
                IsBuilt = basicBuildingSerialize.IsBuilt,
                IsProducing = IsProducing,
                TotalPrestigeProduced = TotalPrestigeProduced,
                BuildingEffectsSerialized = basicBuildingSerialize.BuildingEffectsSerialized,
                BuildingSlotsSerialized = basicBuildingSerialize.BuildingSlotsSerialized,
                BuildingUpgradesSerialized = basicBuildingSerialize.BuildingUpgradesSerialized,
                StudentSlotsGroupSerialized = basicBuildingSerialize.StudentSlotsGroupSerialized
            };
        }


        #endregion
    }
}
