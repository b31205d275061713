/*
 * An anchor display variant that also exposes an inspector-assigned resource display, registering
 * with entry anchors like its base class.
 */
namespace Kingdom.Run.Tutorial.Display {
	using Kingdom.Run.Resource.Display.ResourceDisplays;
	using TPLib;
	using TPLib.Log;
	using UnityEngine;

	public class TutorialBoxAnchorDisplayResource : TutorialBoxAnchorDisplay {
		[SerializeField] private ResourceDisplay resourceDisplay;

		public ResourceDisplay LinkedResourceDisplay => resourceDisplay;
	}
} // namespace Kingdom.Run.Tutorial.Display
