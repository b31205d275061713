/*
 * Tracks a camera-detected object by targetedId in two stages. A change in parameters starts the
 * detector's wait coroutine when zoom and screen position are valid, and stops it otherwise. When
 * the detector reports the wait as validated, the parameters are checked again and the result
 * decides completion.
 */
namespace Kingdom.Run.Objective.ObjectiveCondition
{
	using Kingdom.Run.Camera;
	using static TPHelpers;
	using TPLib.Log;
	using UnityEngine;

	/// <summary>
	/// Objective condition : when a targeted object stays on camera with the expected zoom and screen position
	/// </summary>
	public class ObjectOnCameraDetectorCondition : ObjectiveCondition
	{
		/// <summary>
		/// Matched against the detector's ID; events from detectors with any other ID are ignored.
		/// </summary>
		[SerializeField]
		private string targetedId = string.Empty;
		[SerializeField]
		[Tooltip("In seconds")]
		private int waitingTime = 3;
		[SerializeField]
		private float zoomValueNeeded;
		/// <summary>
		/// Packs two screen ranges: x and y are the minimum and maximum screen x, and z and w are
		/// the minimum and maximum screen y. With (400, 1500, 200, 900), a point at (800, 500) is
		/// valid and one at (800, 950) is not; all bounds are inclusive.
		/// </summary>
		[SerializeField]
		private Vector4 positionValidityRange = Vector4.zero;
		/// <summary>
		/// Applies only to zoom, comparing the detector's ZoomValue against zoomValueNeeded.
		/// </summary>
		[SerializeField]
		private E_GenericComparison comparison = E_GenericComparison.Equal;

		private bool isValid;

		protected override bool CheckConditionMet()
		{
			return isValid;
		}

		protected override void RegisterEvents()
		{
			ObjectOnCameraDetector.OnObjectVisibilityParametersChanged += ObjectVisibilityParametersChanged;
			ObjectOnCameraDetector.OnObjectVisibilityValidated += ObjectVisibilityValidated;
		}

		protected override void UnregisterEvents()
		{
			ObjectOnCameraDetector.OnObjectVisibilityParametersChanged -= ObjectVisibilityParametersChanged;
			ObjectOnCameraDetector.OnObjectVisibilityValidated -= ObjectVisibilityValidated;
		}

		private void ObjectVisibilityValidated(ObjectOnCameraDetector objectOnCamera)
		{
			if (IsConditionMet) return;

			if (objectOnCamera.ID != targetedId) return;

			// The re-check means the object must still be valid when the wait ends; a false result
			// updates progress without completing.
			isValid = CheckParameters(objectOnCamera);

			UpdateConditionProgress();
		}

		private void ObjectVisibilityParametersChanged(ObjectOnCameraDetector objectOnCamera)
		{
			if (IsConditionMet) return;

			if (objectOnCamera.ID != targetedId) return;

			if (CheckParameters(objectOnCamera))
			{
				// Passes the configured number of seconds the object must stay valid before the
				// validated event is expected.
				objectOnCamera.StartCoroutineForValidateObjective(waitingTime);
			}
			else
			{
				// Leaving the valid zoom or area cancels any wait in progress.
				objectOnCamera.StopCoroutineIfRunning();
			}
		}

		private bool CheckParameters(ObjectOnCameraDetector objectOnCamera)
		{
			bool validZoomValue = GenericComparison(objectOnCamera.ZoomValue, zoomValueNeeded, comparison);

			bool positionIsValid = objectOnCamera.WorldToScreenPoint.x >= positionValidityRange.x &&
									objectOnCamera.WorldToScreenPoint.x <= positionValidityRange.y &&
									objectOnCamera.WorldToScreenPoint.y >= positionValidityRange.z &&
									objectOnCamera.WorldToScreenPoint.y <= positionValidityRange.w;

			return validZoomValue && positionIsValid;
		}
	}
}
