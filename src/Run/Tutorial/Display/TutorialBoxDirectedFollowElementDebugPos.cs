/*
 * When its inspector flag is on and a target is set, logs the target transform's name, world
 * position and instance id once per frame from Update.
 */
namespace Kingdom.Run.Tutorial.Display {
	using TPLib.UI;
	using UnityEngine;

	public class TutorialBoxDirectedFollowElementDebugPos : MonoBehaviour {
		[SerializeField] private bool debugEnabled = default;
		[SerializeField] private Transform transformTarget = default;

		protected void Update() {
			if (debugEnabled && transformTarget != null) {
				Debug.Log($">>>>>>>>>>> transformTarget name: {transformTarget.name}, pos: {transformTarget.position}, instanceId: {transformTarget.GetInstanceID()}");
			}
		}
	}
} // namespace Kingdom.Run.Tutorial.Display
