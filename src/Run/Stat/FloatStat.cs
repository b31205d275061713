/*
 * A ScriptableObject stat that holds a float flat value kept inside editable boundaries. Copy
 * takes the boundaries from the source stat and the start value from the customized stat.
 * SetFlatValue clamps the value, logs the change and then calls the base. Serialize saves only the
 * flat value.
 */
using Framework.Save;
using Kingdom.Run.Stat.CustomizedStat;
using UnityEngine;

namespace Kingdom.Run.Stat
{
    [CreateAssetMenu(fileName = "Float Stat 01", menuName = "Kingdom/Stat/New FloatStat", order = 0)]
    public class FloatStat : Stat, ISerializable
    {
        /// <summary>
        /// Adds no fields; the saved payload is the Value inherited from StatSerialized.
        /// </summary>
        public class FloatStatSerialized : StatSerialized, ISerializedData { }

        public string ExampleString => "Display example: " + FormatValue(StartValue, false);
        public override Vector2 Boundaries => boundaries;

        #region MEMBERS

        [SerializeField] private Vector2 boundaries = new Vector2(0, 100);

        #endregion

        #region METHODS

        public override void Copy(CustomizedStat.CustomizedStat customizedStatToCopy)
        {
            base.Copy(customizedStatToCopy);

            // The customized stat's Stat is expected to be a FloatStat. Boundaries come from it,
            // while the start value comes from the customized stat itself.
            FloatStat floatStatToCopy = customizedStatToCopy.Stat as FloatStat;
            boundaries = floatStatToCopy.boundaries;
            StartValue = customizedStatToCopy.GetStartValue();
        }

        public override Stat CreateInstance() => CreateInstance<FloatStat>();

        public override void Init(bool reset = false)
        {
            base.Init(reset);
        }

        public override void SetFlatValue(float newValue)
        {
            float oldFlatValue = FlatValue;

            // With boundaries (0, 100), setting 120 stores 100 and setting -5 stores 0. The log
            // still receives the requested value alongside the old one.
            FlatValue = Mathf.Clamp(newValue, Boundaries.x, Boundaries.y);
            LogFlatValueChanged(newValue, oldFlatValue);

            base.SetFlatValue(newValue); 
        }

        public override ISerializedData Serialize()
        {
            FloatStatSerialized floatStatSerialized = new FloatStatSerialized
            {
                Value = FlatValue
            };

            return floatStatSerialized;
        }

        #endregion
    }
}
