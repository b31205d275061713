/*
 * Production effect data bound to a stat that is fixed at construction, plus a settable StatValue
 * that starts at zero.
 */
using Kingdom.Run.Stat;

namespace Kingdom.Run.Building.BuildingProduction.EffectData
{
    public class StatEffectData : ProductionEffectData
    {
        public Stat.Stat Stat { get; }
        public float StatValue { get; set; }

        public StatEffectData(float newValue, Stat.Stat newStat) : base(newValue)
        {
            this.Stat = newStat;
        }
    }
}
