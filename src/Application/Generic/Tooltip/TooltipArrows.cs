/*
 * Switches and places the arrows of a tooltip that follows a DirectedFollowElement found in a
 * parent. Start subscribes to direction changes, and also to position changes when
 * centerArrowToTarget is set, then applies the current direction. A direction change either
 * toggles the TooltipArrow entries or enables one of four fixed images. A position change slides
 * the arrow for the current direction into line with the follow target. For a
 * WorldToScreenFollowElement, the target is first converted from world to screen space.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using System.Linq;
using TPLib.UI;


namespace Kingdom.Application.Generic.Tooltip
{
    public class TooltipArrows : MonoBehaviour
    {
        /// <summary>
        /// Chooses between the TooltipArrow list, which can slide to face the target, and the four
        /// fixed images.
        /// </summary>
        [SerializeField]
        private bool centerArrowToTarget;

        [SerializeField]
        private Image arrowLeft;
        [SerializeField]
        private Image arrowTop;
        [SerializeField]
        private Image arrowRight;
        [SerializeField]
        private Image arrowBottom;

        [SerializeField]
        private TooltipArrow[] arrows;

        private Camera worldCamera;

        private DirectedFollowElement directedFollowElement;

        /// <summary>
        /// Last direction applied by Refresh; RefreshPositionHasChanged uses it to pick the arrow
        /// to move.
        /// </summary>
        private Direction currentDirection;

        private void Refresh(Direction direction)
        {
            currentDirection = direction;
            if (centerArrowToTarget)
            {
                foreach (TooltipArrow arrow in arrows)
                {
                    arrow.ToggleDisplay(direction);
                }
                return;
            }
            arrowLeft.enabled = direction == Direction.Left;
            arrowTop.enabled = direction == Direction.Top;
            arrowRight.enabled = direction == Direction.Right;
            arrowBottom.enabled = direction == Direction.Bottom;
        }

        private void Start()
        {
            directedFollowElement = GetComponentInParent<DirectedFollowElement>();

            if (directedFollowElement != null)
            {
                directedFollowElement.OnDirectionChanged += Refresh;
                if (centerArrowToTarget)
                {
                    directedFollowElement.OnPositionChanged += RefreshPositionHasChanged;
                }
                Refresh(directedFollowElement.Direction);
            }
            // Read after the subscriptions and the first Refresh; it is only used when a
            // world-to-screen follower changes position.
            worldCamera = Camera.main;
        }

        private void RefreshPositionHasChanged()
        {
            if (arrows == null || arrows.Length == 0)
            {
                return;
            }
            TooltipArrow arrow = arrows.FirstOrDefault(x => x.Direction == currentDirection);

            // Nothing moves unless an arrow matches the current direction and the follow target is
            // a RectTransform.
            if (arrow == null || directedFollowElement.CurrentFollowDatas.FollowTarget as RectTransform == null)
            {
                return;
            }
            

            Vector3 arrowPos = arrow.ArrowRectTransform.position;

            bool isWorldToScreenFollowElement = directedFollowElement is WorldToScreenFollowElement;

            if (isWorldToScreenFollowElement && worldCamera == null)
            {
                return;
            }

            // For a world-to-screen follower, the target is projected through the main camera;
            // otherwise its position is used directly.
            Vector3 followTargetPos = isWorldToScreenFollowElement ? worldCamera.WorldToScreenPoint((directedFollowElement.CurrentFollowDatas.FollowTarget as RectTransform).position) : (directedFollowElement.CurrentFollowDatas.FollowTarget as RectTransform).position;


            // Side arrows take the target's y and keep their own x, while top and bottom arrows
            // take the target's x and keep their own y. positiveInfinity marks any other
            // direction, so the move is skipped.
            Vector2 newArrowPos = currentDirection switch
            {
                Direction.Left => new Vector2(arrowPos.x, followTargetPos.y),
                Direction.Right => new Vector2(arrowPos.x, followTargetPos.y),
                Direction.Top => new Vector2(followTargetPos.x, arrowPos.y),
                Direction.Bottom => new Vector2(followTargetPos.x, arrowPos.y),
                _ => Vector2.positiveInfinity,
            };
            if(newArrowPos == Vector2.positiveInfinity)
            {
                return;
            }

            arrow.ChangePosition(newArrowPos);
        }
    }
}
