/*
 * Places the tutorial box in screen space beside its follow target, projecting world-space targets
 * through the game camera of whichever town or road view is active. RefreshWorldCamera picks the
 * camera, and it is fetched lazily in Start or on the first AutoMove that needs it.
 */
namespace Kingdom.Run.Tutorial.Display {
	using Kingdom.Application.Generic;
	using Kingdom.Run.Road;
	using Kingdom.Run.Town;
	using TPLib;
	using TPLib.UI;
	using UnityEngine;

	public class TutorialBoxDirectedFollowElement : DirectedFollowElement {
		private UnityEngine.Camera worldCamera;

		public override void AutoMove() {
			var offset = GetDirectionOffset();
			offset += GetAlignmentOffset();

			if (CurrentFollowDatas.FollowTarget != null) {
				var posToSet = Vector3.zero;
				if (CurrentFollowDatas.FollowTarget is RectTransform) {
					// UI targets are already in screen space. The offset is multiplied by
					// lossyScale.x when flagged, so an offset of 100 at scale 0.5 moves the box by
					// 50.
					posToSet = CurrentFollowDatas.FollowTarget.position - (CurrentFollowDatas.OffsetAffectedByScale ? (offset * transform.lossyScale.x) : offset);
				}
				else {
					if (worldCamera == null) {
						InitWorldCamera();
					}

					posToSet = worldCamera.WorldToScreenPoint(CurrentFollowDatas.FollowTarget.position) - (CurrentFollowDatas.OffsetAffectedByScale ? (offset * transform.lossyScale.x) : offset);
				}
				SetPosition(posToSet);
			}
			else {
				// Without a target the box tracks the mouse, with the offset added rather than
				// subtracted.
				SetPosition(Input.mousePosition + offset);
			}
		}

		public void RefreshWorldCamera() {
			if (!SceneLoader.Exist()) {
				return;
			}
			if (CurrentFollowDatas.FollowTarget != null && !(CurrentFollowDatas.FollowTarget is RectTransform)) {
				if (SceneLoader.Instance.IsTownViewActive()) {
					worldCamera = TownView.Instance.TownCamera.ProCamera.GameCamera;
					return;
				}
				else if (SceneLoader.Instance.IsRoadViewActive()) {
					worldCamera = RoadView.Instance.RoadCamera.ProCamera.GameCamera;
					return;
				}

			}
		}

		protected void InitWorldCamera() {
			if (worldCamera == null) {
				RefreshWorldCamera();
			}
		}

		private void Start() {
			InitWorldCamera();
		}
	}
} // namespace Kingdom.Run.Tutorial.Display
