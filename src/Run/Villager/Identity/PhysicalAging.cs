/*
 * Tracks a villager's age, birthday and current age step. Init builds runtime AgeSteps from the
 * template steps, rolls age and birthday for a new villager and hooks UpdateAge to TimeManager's
 * day change. Each day UpdateAge recomputes the age from the birthday and, on reaching a step's
 * age, raises the step events and refreshes the portrait and traits. ChangeAge moves the birthday
 * for the console command. Serialize and Deserialize store the birthday as separate day, month and
 * year.
 */
using System;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Family;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Kingdom.Run.Villager.Identity
{
    [Serializable]
    public class PhysicalAging : ISerializable
    {
        #region Classes and Structs

        public class PhysicalAgingSerialized : ISerializedData
        {
            public int Age { get; set; }
            public AgeStep.AgeStepSerialized[] AgeStepsSerialized { get; set; }
            public int BirthDay { get; set; }
            public int BirthMonth { get; set; }
            public int BirthYear { get; set; }
            public bool IsDead { get; set; }
        }

        #endregion

        public int Age { get; set; }

        /// <summary>
        /// Inclusive bounds for a new villager's age. Init adds 1 because Random.Range excludes its
        /// int maximum, so 16 and 35 can both occur.
        /// </summary>
        [SerializeField]
        Vector2Int ageRange = new(16, 35);

        /// <summary>
        /// Template steps. Init builds new AgeStep objects from them for this villager.
        /// </summary>
        [SerializeField]
        AgeStep[] ageSteps;

        DateTime birthday;

        public AgeStep[] AgeSteps { get; private set; }

        /// <summary>
        /// Stays Adult until FindCurrentAgeStep or UpdateAge changes it.
        /// </summary>
        [field: NonSerialized] public AgeStepId CurrentStepId { get; private set; } = AgeStepId.Adult;

        public bool IsAging { get; private set; }

        /// <summary>
        /// Compares against the town's AdultAge, independent of CurrentStepId.
        /// </summary>
        public bool IsAnAdult => Age >= TownManager.Instance.VillagerOwner.AdultAge;
        public bool IsDead { get; set; }

        public PhysicalIdentity PhysicalIdentity { get; set; }

        public void Copy(PhysicalAging agingToCopy)
        {
            ageRange = agingToCopy.ageRange;
            ageSteps = agingToCopy.ageSteps;
        }

        /// <summary>
        /// Without a save, this rolls the age, initialises the steps, finds the current step and
        /// places the birthday. With a save it only builds the steps, which Deserialize needs.
        /// reset forces a new birthday and skips the OnRestart subscription, so a reset does not
        /// add a second handler.
        /// </summary>
        public void Init(PhysicalAgingSerialized save = null, bool reset = false)
        {
            AgeSteps = new AgeStep[ageSteps.Length];
            for (var i = 0; i < AgeSteps.Length; i++)
            {
                AgeSteps[i] = new AgeStep();
                AgeSteps[i].Copy(ageSteps[i]);
            }

            if (save == null)
            {
                IsDead = false;
                Age = Random.Range(ageRange.x, ageRange.y + 1);
                for (var i = 0; i < AgeSteps.Length; i++)
                {
                    AgeSteps[i].Init();
                }

                FindCurrentAgeStep();
                if (birthday == default(DateTime) ||
                    reset)
                {
                    // The birthday year is the current year minus Age minus 1, then 0 to 365 days
                    // are added. The age UpdateAge later derives can therefore differ from the
                    // rolled Age by one year.
                    birthday = new DateTime(TPSingleton<TimeManager>.Instance.CurrentDate.Year - Age - 1, 1, 1);
                    birthday = birthday.AddDays(Random.Range(0, 366));
                }
            }

            StartAging();

            if (reset == false)
            {
                TPSingleton<SceneLoader>.Instance.OnRestart += CheckOnRestart;
            }
        }

        /// <summary>
        /// IsAging prevents UpdateAge from being subscribed twice.
        /// </summary>
        public void StartAging()
        {
            if (IsAging)
            {
                return;
            }

            TPSingleton<TimeManager>.Instance.OnDayChanged += UpdateAge;
            IsAging = true;
        }

        public void SetBirthday()
        {
            birthday = TPSingleton<TimeManager>.Instance.CurrentDate;
        }

        public event Action<AgeStepId> OnAgeStepChanged = (a) => { };

        public event Action<AgeStepId, AgeStepId> OnDetailedAgeStepChanged = (a, b) => { };

        public event Action OnAgingChanged = () => { };

        public event Action OnBirthday = () => { };

        public static event Action<Villager, AgeStepId> OnVillagerAgeStepChanged = (a, b) => { };

        public void StopAging()
        {
            if (!IsAging)
            {
                return;
            }

            TPSingleton<TimeManager>.Instance.OnDayChanged -= UpdateAge;
            IsAging = false;
        }

        /// <summary>
        /// Indexes AgeSteps by the enum value, so the array order must follow AgeStepId. Returns 0
        /// once that step's age is reached, otherwise the whole days until the birthday plus that
        /// many years.
        /// </summary>
        public int GetTimeBeforeAge(AgeStepId wantedAgeStep)
        {
            if (Age >= AgeSteps[(int)wantedAgeStep].Age)
            {
                return 0;
            }

            var targetDate = birthday.AddYears(AgeSteps[(int)wantedAgeStep].Age);
            return (targetDate - TPSingleton<TimeManager>.Instance.CurrentDate)
                .Days;
        }

        /// <summary>
        /// A teen matches only a teen, and a non-teen matches only a non-teen.
        /// </summary>
        public bool CheckRomanceAgeGap(PhysicalAging otherVillagerPhysicalAging)
        {
            if (CurrentStepId == AgeStepId.Teen)
            {
                return otherVillagerPhysicalAging.CurrentStepId == AgeStepId.Teen;
            }

            return otherVillagerPhysicalAging.CurrentStepId != AgeStepId.Teen || CurrentStepId == AgeStepId.Teen;
        }

        /// <summary>
        /// Unsubscribes itself and stops the daily update, so this instance receives no day changes
        /// after a restart.
        /// </summary>
        void CheckOnRestart()
        {
            TPSingleton<SceneLoader>.Instance.OnRestart -= CheckOnRestart;
            StopAging();
        }

        /// <summary>
        /// Expects steps in ascending Age and keeps the last one reached. For example, with steps
        /// at 0, 13 and 18, age 15 selects the step at 13. If Age is below the first step,
        /// CurrentStepId is left unchanged.
        /// </summary>
        void FindCurrentAgeStep()
        {
            for (var i = 0; i < AgeSteps.Length; i++)
            {
                if (Age < AgeSteps[i].Age)
                {
                    break;
                }

                CurrentStepId = AgeSteps[i].Id;
            }
        }

        /// <summary>
        /// Runs on each day change. Age is the year difference, minus one until this year's
        /// birthday day-of-year is reached. For example, a birthday on day 200, today on day 150
        /// and years 20 apart give 19.
        /// </summary>
        void UpdateAge()
        {
            var previousAge = Age;
            var hasBirthday = TPSingleton<TimeManager>.Instance.CurrentDate.DayOfYear >= birthday.DayOfYear;
            Age = TPSingleton<TimeManager>.Instance.CurrentDate.Year - birthday.Year - (hasBirthday ? 0 : 1);
            if (previousAge != Age)
            {
                OnBirthday.Invoke();
                // Only a step whose Age equals the new age switches the step here.
                var ageStep = Array.Find(AgeSteps, step => step.Age == Age);
                if (ageStep != null)
                {
                    var previousStepId = CurrentStepId;
                    CurrentStepId = ageStep.Id;
                    OnAgeStepChanged.Invoke(CurrentStepId);
                    OnDetailedAgeStepChanged.Invoke(previousStepId, CurrentStepId);
                    OnAgingChanged.Invoke();
                    OnVillagerAgeStepChanged?.Invoke(PhysicalIdentity.Identity.Villager, CurrentStepId);
                    // The portrait and age-step traits are updated after the listeners have been
                    // told of the new step.
                    PhysicalIdentity.Identity.Portrait.Refresh(PhysicalIdentity.Identity, false);
                    PhysicalIdentity.Identity.Villager.TraitsOwner.PickAgeStepTraits(CurrentStepId);
                }
            }
        }

        #region Ages Changes

        [DevConsoleCommand("PortraitChangeAge", Options = DevConsoleCommandOptions.AcceptEmptyParameter)]
        public static void DBG_ChangeAge(int newAge,
            [StringConverter(typeof(Identity.StringToVillagerIdConverter))]
            string villagerId = null)
        {
            var villager = villagerId == null
                ? TPSingleton<UILinker>.Instance.VillagerPopup.Villager
                : Identity.GetVillagerById(villagerId);
            if (villager == null)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsoleError(
                    "You need to select a villager by opening its character sheet.");
                return;
            }

            villager.Identity.PhysicalIdentity.PhysicalAging.ChangeAge(newAge);
        }

        /// <summary>
        /// Moves the birthday by whole years so the same age formula yields newAge. For example, if
        /// today is past the birthday day, the birthday year becomes the current year minus 30 for
        /// newAge 30, giving Age 30; otherwise it is one year earlier and the formula subtracts
        /// one.
        /// </summary>
        public void ChangeAge(int newAge)
        {
            var previousAge = Age;
            var hasBirthday = TPSingleton<TimeManager>.Instance.CurrentDate.DayOfYear >= birthday.DayOfYear;
            birthday = birthday.AddYears(TPSingleton<TimeManager>.Instance.CurrentDate.Year - (newAge) -
                                         (hasBirthday ? 0 : 1) - birthday.Year);
            Age = TPSingleton<TimeManager>.Instance.CurrentDate.Year - birthday.Year - (hasBirthday ? 0 : 1);
            if (previousAge != Age)
            {
                OnBirthday.Invoke();
                var previousStepId = CurrentStepId;
                // Unlike UpdateAge, this scans all steps, so a jump of several years still lands
                // on the right step.
                FindCurrentAgeStep();
                if (previousStepId != CurrentStepId)
                {
                    OnAgeStepChanged.Invoke(CurrentStepId);
                    OnDetailedAgeStepChanged.Invoke(previousStepId, CurrentStepId);
                    OnAgingChanged.Invoke();
                    OnVillagerAgeStepChanged?.Invoke(PhysicalIdentity.Identity.Villager, CurrentStepId);
                    PhysicalIdentity.Identity.Portrait.Refresh(PhysicalIdentity.Identity, false);
                    PhysicalIdentity.Identity.Villager.TraitsOwner.PickAgeStepTraits(CurrentStepId);
                }
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// The birthday is split into day, month and year fields.
        /// </summary>
        public ISerializedData Serialize()
        {
            var ageStepsSerialized = new AgeStep.AgeStepSerialized[AgeSteps.Length];
            for (var i = 0; i < AgeSteps.Length; i++)
            {
                ageStepsSerialized[i] = AgeSteps[i].Serialize() as AgeStep.AgeStepSerialized;
            }

            return new PhysicalAgingSerialized
            {
                Age = Age,
                AgeStepsSerialized = ageStepsSerialized,
                BirthDay = birthday.Day,
                BirthMonth = birthday.Month,
                BirthYear = birthday.Year,
                IsDead = IsDead
            };
        }

        /// <summary>
        /// Init must already have built AgeSteps, and the saved array must hold at least as many
        /// entries. The current step is not saved; it is recomputed from the loaded age.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            var villagerAgingSerializable = serializedData as PhysicalAgingSerialized;
            birthday = new DateTime(villagerAgingSerializable.BirthYear, villagerAgingSerializable.BirthMonth,
                villagerAgingSerializable.BirthDay);
            Age = villagerAgingSerializable.Age;
            for (var i = 0; i < AgeSteps.Length; i++)
            {
                AgeSteps[i].Deserialize(villagerAgingSerializable.AgeStepsSerialized[i]);
            }

            FindCurrentAgeStep();
            IsDead = villagerAgingSerializable.IsDead;
        }

        #endregion
    }
}
