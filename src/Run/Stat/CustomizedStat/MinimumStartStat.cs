/*
 * Starts the stat at the lower bound of its boundaries.
 */
namespace Kingdom.Run.Stat.CustomizedStat
{
	public class MinimumStartStat : CustomizedStat
	{
		public override float GetStartValue()
		{
			return this.Stat.Boundaries.x;
		}
	}
}
