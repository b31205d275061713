/*
 * Uses the TownView singleton instance as the focus target, without the existence check and retry
 * that the road view focus has.
 */
using Kingdom.Run.Town;
using TPLib;

namespace Kingdom.Run.Tutorial.SequenceFocus
{
	public class TutorialTownViewFocus : TutorialSequenceViewFocus
	{
		public override string FocusInfoText => $"<b>Map</b> is opened without popups";

		protected override void InitFocusable()
		{
			base.Focusable = TPSingleton<TownView>.Instance;
		}
	}
}
