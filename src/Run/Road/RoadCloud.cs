/*
 * Drifts a cloud sprite to the right and wraps it back to the spawn point once it passes a
 * boundary. The cloud gets a random size and alpha at start.
 */
using UnityEngine;
using Framework;

namespace Kingdom.Run.Road
{
	public class RoadCloud : MonoBehaviour
	{
		[SerializeField] private SpriteRenderer spriteRenderer;
		[SerializeField] private Transform spawnPos;
		[SerializeField] private Transform boundaryPos;
		[SerializeField, Range(0, 10f)] private float baseSpeed = 0.5f;
		[SerializeField] private Vector2 sizeRange = Vector2.one;
		[SerializeField] private Vector2 alphaRange = Vector2.one;
		float size;

		void Start()
		{
			size = Random.Range(sizeRange.x, sizeRange.y);
			transform.localScale = Vector3.one * size;

			spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, Random.Range(alphaRange.x, alphaRange.y));
		}

		void Update()
		{
			// Speed scales with size, so bigger clouds move faster. For example, baseSpeed 0.5 and
			// size 2 give 1 unit per second.
			transform.Translate(Vector3.right * baseSpeed * size * Time.deltaTime);

			if(transform.position.x > boundaryPos.position.x)
			{
				// Only x is reset, so the cloud keeps its height.
				transform.PositionX(spawnPos.position.x);
			}
		}
	}
}
