/*
 * Moves background layers by how far the camera moved on x since the last frame, with each layer
 * scaled by its own speed.
 */
using UnityEngine;
using System;

namespace Kingdom.Run.Road
{
	public class RoadParallax : MonoBehaviour
	{
		[Serializable]
		public class RoadParallaxLayer
		{
			[SerializeField, Range(-1f, 1f)]
			private float speed = 1f;

			[SerializeField]
			private Transform layer;

			/// <summary>
			/// With speed 1 the layer moves with the camera, 0 leaves it still, and negative values
			/// move it the other way. For example, a delta of 2 at speed 0.5 moves it 1.
			/// </summary>
			public void MoveLayer(float camDelta)
			{
				layer.Translate(Vector3.right * camDelta * speed);
			}
		}

		private float camLastPosX;

		[SerializeField]
		private UnityEngine.Camera parallaxCamera;

		[SerializeField]
		private RoadParallaxLayer[] environmentLayers;

		/// <summary>
		/// LateUpdate runs after every Update, so the camera's move for this frame is already
		/// applied.
		/// </summary>
		private void LateUpdate()
		{
			if (environmentLayers == null)
				return;

			for (int i = 0; i < environmentLayers.Length; i++)
			{
				environmentLayers[i].MoveLayer(parallaxCamera.transform.position.x - camLastPosX);
			}

			camLastPosX = parallaxCamera.transform.position.x;
		}

		private void Start()
		{
			// Seeding the last x here keeps the first delta from being the camera's whole
			// position.
			camLastPosX = parallaxCamera.transform.position.x;
		}
	}
}
