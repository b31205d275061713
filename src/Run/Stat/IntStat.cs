/*
 * A ScriptableObject stat whose flat value stays a whole number within integer boundaries.
 * SetFlatValue warns on fractional input, then rounds, clamps and logs before calling the base.
 * Copy truncates the customized start value to an int. Serialize saves only the flat value.
 */
using Framework.Save;
using Kingdom.Run.Stat.CustomizedStat;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Stat
{
    [CreateAssetMenu(fileName = "Int Stat 01", menuName = "Kingdom/Stat/New IntStat", order = 0)]
    public class IntStat : Stat, ISerializable
    {
        public class IntStatSerialized : StatSerialized, ISerializedData { }

        public string ExampleString => "Display example: " + FormatValue(StartValue, false);
        public override Vector2 Boundaries => boundaries;

        #region MEMBERS

        [SerializeField] private Vector2Int boundaries = new Vector2Int(0, 100);

        #endregion

        #region METHODS

        public override void Copy(CustomizedStat.CustomizedStat customizedStatToCopy)
        {
            base.Copy(customizedStatToCopy);

            IntStat intStatToCopy = customizedStatToCopy.Stat as IntStat;
            boundaries = intStatToCopy.boundaries;
            // The cast truncates toward zero, so a start value of 3.9 becomes 3.
            StartValue = (int)customizedStatToCopy.GetStartValue();
        }

        public override Stat CreateInstance() => CreateInstance<IntStat>();

        public override void Init(bool reset = false)
        {
            base.Init(reset);
        }

        public override void SetFlatValue(float newValue)
        {
            // Any fractional part, such as 7.4 % 1 = 0.4, triggers the warning, but the value is
            // still accepted.
            if (newValue % 1f != 0f)
            {
                StatsOwner.LogWarning("You are trying to set a float value to an IntStat (" + this.Id + ") --> Auto round it!", CLogLevel.WARNING, false, false);
            }

            float oldFlatValue = FlatValue;

            // Rounding happens before clamping: with boundaries (0, 100), 7.4 stores 7 and 150.6
            // stores 100. Mathf.Round sends exact halves to the even integer, so 2.5 stores 2.
            FlatValue = Mathf.Clamp(Mathf.Round(newValue), Boundaries.x, Boundaries.y);
            LogFlatValueChanged(newValue, oldFlatValue);

            base.SetFlatValue(newValue);
        }

        public override ISerializedData Serialize()
        {
            IntStatSerialized intStatSerialized = new IntStatSerialized
            {
                Value = FlatValue
            };

            return intStatSerialized;
        }

        #endregion
    }
}
