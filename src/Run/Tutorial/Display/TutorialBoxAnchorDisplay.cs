/*
 * Declares a place where a tutorial box can attach, and the alignment, direction, follow data and
 * priority the box uses there. After the scene loader finishes loading, it registers itself with
 * each listed entry anchor. Awake subscribes, and the handler removes its own subscription before
 * registering so that it runs once. OnDestroy also removes the subscription in case loading never
 * finished.
 */
namespace Kingdom.Run.Tutorial.Display {
	using Kingdom.Application.Generic;
	using Kingdom.Run.Resource.Display.ResourceDisplays;
	using Kingdom.Run.Town;
	using Kingdom.Run.Villager.Slot;
	using TPLib;
	using TPLib.Log;
	using TPLib.UI;
	using UnityEngine;

	public class TutorialBoxAnchorDisplay : MonoBehaviour {
		/// <summary>
		/// Passed to the follow element as the tooltip alignment when a box is shown; 0.5 by
		/// default.
		/// </summary>
		[SerializeField] private float alignment = 0.5f;
		[SerializeField] private Direction direction;
		[SerializeField] private FollowElement.FollowDatas followDatas;
		[SerializeField] private TutorialEntryAnchor[] entryAnchors;
		[SerializeField][Tooltip("" + "To define a priority if an anchor has multiple displays that matches its requirements. \n"
			+ "\n"
			+ "The displays are first sorted by priority(in descending order) and then parsed.")]
		private int priority = 100;

		public float Alignment => alignment;
		public Direction Direction => direction;
		public FollowElement.FollowDatas FollowData => followDatas;
		public int Priority => priority;

		private void AddAnchorDisplayToBoxAnchor() {
			// We might have null entries in the editor that has no anchor linked.
			if (entryAnchors == null || entryAnchors.Length == 0) {
				return;
			}
			for (int i = 0; i < entryAnchors.Length; i++) {
				if (entryAnchors[i] == null) {
					continue;
				}
				// First remove it, to avoid adding it 2 times if it already exist.
				entryAnchors[i].RemoveAnchorDisplay(this);

				entryAnchors[i].AddAnchorDisplay(this);
			}
		}

		private void Awake() {
			// Unlike removal, this does not check that the scene loader exists, so one must be
			// present at Awake.
			SceneLoader.Instance.OnFinishLoading += CheckOnFinishLoading;
		}

		private void CheckOnFinishLoading() {
			RemoveFinishLoadingListener();
			AddAnchorDisplayToBoxAnchor();
		}

		private void OnDestroy() {
			RemoveFinishLoadingListener();
		}

		private void RemoveFinishLoadingListener() {
			if (SceneLoader.Exist()) {
				SceneLoader.Instance.OnFinishLoading -= CheckOnFinishLoading;
			}
		}
	}
} // namespace Kingdom.Run.Tutorial.Display
