/*
 * Places one tooltip arrow that belongs to a single side. ChangePosition moves the arrow image to
 * a given point but keeps it between two clamp markers along that side's axis. When the markers
 * are closer together than the arrow is wide, it centres the arrow between them instead.
 * ToggleDisplay shows the image only for this arrow's own direction. A debug handler places the
 * arrow at a chosen fraction between the clamps.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TPLib.UI;


namespace Kingdom.Application.Generic.Tooltip
{
    public class TooltipArrow : MonoBehaviour
    {
        [SerializeField]
        private Direction direction;

        [SerializeField]
        private Image arrow;

        [SerializeField]
        private RectTransform minClamp;
        [SerializeField]
        private RectTransform maxClamp;

        /// <summary>
        /// Fraction between minClamp and maxClamp used by OnDebugPositionChanged: 0 is minClamp, 1
        /// is maxClamp and 0.5 is the middle. Mathf.Lerp clamps values outside 0 to 1.
        /// </summary>
        [SerializeField] private float debugPosition = .5f;

        public Direction Direction => direction;

        /// <summary>
        /// Null when no image is assigned.
        /// </summary>
        public RectTransform ArrowRectTransform => arrow != null ? arrow.rectTransform : null;

        public void ChangePosition(Vector3 position)
        {

            switch (direction)
            {
                case Direction.Left:
                case Direction.Right:

                    // If the span between the clamps is shorter than the arrow's width, the arrow
                    // is centred; for example, clamps 30 apart with a 40-wide arrow give the
                    // midpoint.
                    if (Vector2.Distance(maxClamp.anchoredPosition, minClamp.anchoredPosition) < arrow.rectTransform.sizeDelta.x) {
                        position.y = Mathf.Lerp(minClamp.position.y, maxClamp.position.y, 0.5f);
                    } else if (position.y > maxClamp.position.y)
                    {
                        position.y = maxClamp.position.y;
                    }else if(position.y < minClamp.position.y)
                    {
                        position.y = minClamp.position.y;
                    }

                    break;

                case Direction.Top:
                case Direction.Bottom:

                    // This is the same span test as for the side arrows, again measured against
                    // the arrow's width.
                    if (Vector2.Distance(maxClamp.anchoredPosition, minClamp.anchoredPosition) < arrow.rectTransform.sizeDelta.x)
                    {
                        position.x = Mathf.Lerp(minClamp.position.x, maxClamp.position.x, 0.5f);
                    }
                    else if (position.x > maxClamp.position.x)
                    {
                        position.x = maxClamp.position.x;
                    }
                    else if (position.x < minClamp.position.x)
                    {
                        position.x = minClamp.position.x;
                    }

                    break;

                // Other directions leave the position as given.
                default:
                    break;
            }

            // Only the axis along this side may have changed; the other coordinates of the given
            // position are used as they are.
            arrow.rectTransform.position = position;
        }

        public void ToggleDisplay(Direction newDirection)
        {
            arrow.enabled = newDirection == direction;
        }

        /// <summary>
        /// Keeps the arrow's current x for side arrows, or y for top and bottom arrows, and sets
        /// the other axis from debugPosition. The point then goes through ChangePosition, so the
        /// clamps still apply.
        /// </summary>
        private void OnDebugPositionChanged()
        {

            Vector3 newPosition;
            switch (direction)
            {
                case Direction.Left:
                case Direction.Right:

                    float verticalPosition = Mathf.Lerp(minClamp.position.y, maxClamp.position.y, debugPosition);
                    newPosition = new Vector3(arrow.rectTransform.position.x, verticalPosition, arrow.rectTransform.position.z);
                    break;

                case Direction.Top:
                case Direction.Bottom:

                    float horizontalPosition = Mathf.Lerp(minClamp.position.x, maxClamp.position.x, debugPosition);
                    newPosition = new Vector3(horizontalPosition, arrow.rectTransform.position.y, arrow.rectTransform.position.z);
                    break;

                default:
                    return;
            }

            ChangePosition(newPosition);
        }
    }
}
