/*
 * A health stat that drains over in-game days and can kill its owner. Init resets the day counter
 * and adds a start bonus taken from another stat's ratio. Unless the owner is exiled or this is a
 * reset, it also subscribes to TimeManager day events. Each time the accumulated days reach the
 * countdown, the lostValue formula is evaluated and subtracted. A drop to zero or below calls Die
 * when the owner can die. The day counter is saved with the value, so a load resumes the countdown
 * where it stopped.
 */
using System.Linq;
using Framework;
using Framework.Save;
using Kingdom.Application.Formula;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Stat.CustomizedStat;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Stat
{
    [CreateAssetMenu(fileName = "Health Stat 01", menuName = "Kingdom/Stat/New HealthStat", order = 0)]
    public class HealthStat : Stat, ISerializable
    {
        public class HealthStatSerialized : StatSerialized, ISerializedData
        {
            /// <summary>
            /// Days accumulated toward the next loss, written by Serialize and restored by
            /// Deserialize.
            /// </summary>
            public int DaysCount { get; set; }
        }

        public override Vector2 Boundaries => (Vector2)boundaries;
        /// <summary>
        /// Guards StartLoseValue and StopLoseValue, so repeated calls neither add a second day
        /// handler nor remove one that is absent.
        /// </summary>
        public bool IsLosingHealth { get; private set; }

        #region MEMBERS

        [SerializeField] private Vector2Int boundaries = new Vector2Int(0, 7000);
        [SerializeField] private Stat statStartBonus;
        [SerializeField] private Vector2Int startBonusRange;
        [SerializeField, Tooltip("This is the time before the stat will lose the Lost Value."), Range(1, 360)] private int loseCountdownDuration = 30;
        [SerializeField, Tooltip("This is stat value lost every Lose Countdown Duration.")] private Formula lostValue;
        [SerializeField] private DataFloatToIntTable statThresholds;
        [SerializeField] private Vector2 moraleMalusRange = Vector2.zero;

        /// <summary>
        /// Keeps the remainder past each loss, so partial countdowns carry into the next period.
        /// </summary>
        private int daysCount;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Maps the current ratio to a threshold step, whose number picks the localized name and
        /// description keys below.
        /// </summary>
        private int Step => statThresholds.GetValue(GetCurrentRatio());

        #endregion

        #region METHODS

        public override void Copy(CustomizedStat.CustomizedStat customizedStatToCopy)
        {
            base.Copy(customizedStatToCopy);

            // The formula, bounds, bonus, malus and thresholds come from the source HealthStat;
            // the start value comes from the customized stat.
            HealthStat healthStatToCopy = customizedStatToCopy.Stat as HealthStat;
            lostValue = healthStatToCopy.lostValue;

            boundaries = healthStatToCopy.boundaries;
            StartValue = customizedStatToCopy.GetStartValue();
            statStartBonus = healthStatToCopy.statStartBonus;
            startBonusRange = healthStatToCopy.startBonusRange;
            moraleMalusRange = healthStatToCopy.moraleMalusRange;
            statThresholds = healthStatToCopy.statThresholds;
        }

        public override Stat CreateInstance() => CreateInstance<HealthStat>();

        public float GetMoraleMalus()
        {
            Stat moraleStat = StatsOwner.GetStatById(TownManager.MoraleStat.Id);
            // Ratio is the distance above the lower bound measured against half of
            // Boundaries.Length(). With bounds (0, 100) and a span of 100, a final value of 25
            // gives 0.5, and any value from 50 up returns no malus.
            float ratio = (moraleStat.GetFinalValue() - moraleStat.Boundaries.x) / (moraleStat.Boundaries.Length() / 2f);
            if (ratio >= 1)
            {
                return 0;
            }

            float range = Mathf.Abs(moraleMalusRange.y - moraleMalusRange.x);

            // With malus range (0, 20) and a ratio of 0.25, the malus is 0 + 20 * 0.75 = 15. It
            // falls linearly toward the smaller end as the ratio nears 1, whichever order x and y
            // are in.
            return Mathf.Min(moraleMalusRange.x, moraleMalusRange.y) + (range * (1 - ratio));
        }

        public override void Init(bool reset = false)
        {
            // The formula is initialised before anything can evaluate it.
            lostValue.Init();

            daysCount = 0;

            base.Init(reset);

            // Reset inits and exiled owners skip the drain and its subscriptions.
            if (StatsOwner.CanDieOwner.IsExiled == false && reset == false)
            {
                StartLoseValue();

                // Both handlers end in StopLoseValue, so a scene restart or an exile removes the
                // day subscription.
                TPSingleton<SceneLoader>.Instance.OnRestart += CheckOnRestart;
                StatsOwner.CanDieOwner.OnExiled += StopLoseValue;
            }

            // For example, with a bonus range of (2, 8) and a location ratio of 0.5, the bonus is
            // 2 + 3 = 5.
            var locationRatio = StatsOwner.GetStatById(statStartBonus.Id).GetCurrentRatio();
            int startValueBonus = startBonusRange.x + Mathf.RoundToInt(locationRatio * startBonusRange.Length());

            // The bonus goes through SetFlatValue, so a start total of zero or less can already
            // trigger Die here.
            SetFlatValue(StartValue + startValueBonus);
        }

        public void StartLoseValue()
        {
            if (IsLosingHealth == true) { return; }

            TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed += CheckLoseValue;

            IsLosingHealth = true;
        }

        public void StopLoseValue()
        {
            if (IsLosingHealth == false) { return; }

            TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= CheckLoseValue;

            IsLosingHealth = false;
        }

        public override void SetFlatValue(float newValue)
        {
            float oldFlatValue = FlatValue;

            // The value is stored as given, without the boundaries clamp used by FloatStat and
            // IntStat.
            FlatValue = newValue;
            LogFlatValueChanged(newValue, oldFlatValue);

            base.SetFlatValue(newValue);

            // Death is checked on the final value after the base update, and only when the owner
            // allows dying.
            if (GetFinalValue() <= 0 && StatsOwner.CanDieOwner.CanDie)
            {
                StatsOwner.CanDieOwner.Die();
            }
        }

        private void CheckLoseValue(int daysPassed)
        {
            // With a duration of 30, a count of 25 plus 10 days gives 35, so one loss is applied
            // and 5 days carry over. Each call applies at most one loss.
            daysCount += daysPassed;
            if (daysCount >= loseCountdownDuration)
            {
                // These two FormulaManager calls precede every read of lostValue.Expression.Value
                // in this class.
                FormulaManager.FindHealthStatData(lostValue.Expression, this);
                FormulaManager.FindStats(lostValue.Expression, StatsOwner);

                SetFlatValue(FlatValue - (float)lostValue.Expression.Value);

                if (GetFinalValue() <= 0 && StatsOwner.CanDieOwner.CanDie)
                {
                    StatsOwner.CanDieOwner.Die();
                }

                daysCount -= loseCountdownDuration;
            }
        }

        private void CheckOnRestart()
        {
            // Unsubscribes itself first, so each Init subscription leads to one run.
            TPSingleton<SceneLoader>.Instance.OnRestart -= CheckOnRestart;

            StopLoseValue();
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            base.Deserialize(serializedData);

            HealthStatSerialized healthStatSerialized = serializedData as HealthStatSerialized;
            // Runs after base.Deserialize; the cast expects data written by Serialize below.
            daysCount = healthStatSerialized.DaysCount;
        }

        public override ISerializedData Serialize()
        {
            HealthStatSerialized healthStatSerialized = new HealthStatSerialized
            {
                DaysCount = daysCount,
                Value = FlatValue
            };

            return healthStatSerialized;
        }

        public override ImportanceString[] GetComputationDetailsTooltipTexts()
        {
            var stringList = base.GetComputationDetailsTooltipTexts().ToList();

            FormulaManager.FindHealthStatData(lostValue.Expression, this);
            FormulaManager.FindStats(lostValue.Expression, StatsOwner);
            // The lost-value line goes in at index 1, then the spacer and the total are each
            // inserted at 0. Base entries [a, b] therefore end as [total, spacer, a, lost value,
            // b].
            stringList.Insert(1, new ImportanceString(Localizer.Format("Stat_Tooltip_Base", string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, lostValue.Expression.Value.ToString("#0.#"))), 1));

            stringList.Insert(0, new ImportanceString("<nobr> </nobr>", 0));
            stringList.Insert(0, new ImportanceString(string.Format("<color=#{0}>{1}</color>", "603E2C", Localizer.Format("Stat_Tooltip_HealthTotal", string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, GetFormatedString(GetFinalValue())))), 0));

            return stringList.ToArray();
        }

        public override StringCanDisplayTrait GetDescriptionTooltipText()
        {
            // Step numbers the localized description that is formatted into the stat's own
            // description key.
            return Localizer.Format(DescriptionLocaKey, Localizer.Get("Stat_HealthStep_Description_" + Step));
        }

        public override string GetTotalValueTooltipText()
        {
            return Localizer.Get("Stat_HealthStep_Name_" + Step);
        }

        #endregion
    }
}
