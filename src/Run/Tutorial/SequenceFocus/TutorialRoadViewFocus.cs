/*
 * Uses the RoadView singleton as the focus target. If the singleton is missing, Init is run again
 * once the road view reports that its initialisation is complete.
 */
using Kingdom.Run.Road;
using TPLib;

namespace Kingdom.Run.Tutorial.SequenceFocus
{
	public class TutorialRoadViewFocus : TutorialSequenceViewFocus
	{
		public override string FocusInfoText => $"<b>Road view</b> is opened without popups";

		protected override void InitFocusable()
		{
			// Removing the handler first means repeated Init calls never register it twice, and it
			// is dropped once a target is found.
			RoadView.OnRoadViewInitComplete -= this.Init;
			if (TPSingleton<RoadView>.Exist())
			{
				base.Focusable = TPSingleton<RoadView>.Instance;
			}
			if (base.Focusable == null)
			{
				RoadView.OnRoadViewInitComplete += this.Init;
			}
		}
	}
}
