/*
 * Stat effect data for students that adds a settable MentorCap, which starts at zero; the value
 * and stat are passed to the base.
 */
using Kingdom.Run.Stat;

namespace Kingdom.Run.Building.BuildingProduction.EffectData
{
    public class StudentStatEffectData : StatEffectData
    {
        public StudentStatEffectData(float newValue, Stat.Stat newStat) : base(newValue, newStat)
        {
        }
        
        public float MentorCap { get; set; }
    }
}
