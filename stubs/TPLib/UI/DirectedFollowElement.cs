// Replacement for the studio's TPLib library (TPLib.UI.DirectedFollowElement): a follow element placed beside its target, on a chosen side.
using System;
using UnityEngine;

namespace TPLib.UI
{
    /// <summary>
    /// Placed on the Direction side of its target, edge against the target's position (plus the datas' offset), and slid
    /// along that side by the alignment (0 and 1: the two ends, 0.5: centred). The offsets returned here are taken away
    /// from the target's position.
    /// </summary>
    public class DirectedFollowElement : FollowElement
    {
        [SerializeField] private Direction direction = Direction.Right;
        [SerializeField, Range(0f, 1f)] private float alignment = 0.5f;

        /// <summary>Raised with the new side when it changes.</summary>
        public event Action<Direction> OnDirectionChanged;

        public Direction Direction => direction;

        public void ChangeDirection(Direction newDirection)
        {
            if (direction == newDirection)
                return;
            direction = newDirection;
            OnDirectionChanged?.Invoke(direction);
        }

        public void ChangeTooltipAlignment(float newAlignment)
        {
            alignment = Mathf.Clamp01(newAlignment);
        }

        public override void AutoMove()
        {
            if (CurrentFollowDatas == null)
                return;

            Vector3 offset = GetDirectionOffset() + GetAlignmentOffset();
            if (CurrentFollowDatas.OffsetAffectedByScale)
                offset *= transform.lossyScale.x;
            SetPosition(CurrentFollowDatas.FollowTarget != null ? CurrentFollowDatas.FollowTarget.position - offset : Input.mousePosition - offset);
        }

        /// <summary>Target position minus element position for the side: the datas' offset plus half the element's size.</summary>
        protected Vector3 GetDirectionOffset()
        {
            Vector2 half = Size() / 2f;
            Vector3 side = Side(direction);
            Vector3 offset = (CurrentFollowDatas?.Offset ?? Vector3.zero) + new Vector3(side.x * half.x, side.y * half.y, 0f);
            return -offset;
        }

        /// <summary>Target position minus element position along the side, from the alignment.</summary>
        protected Vector3 GetAlignmentOffset()
        {
            Vector2 size = Size();
            float shift = alignment - 0.5f;
            switch (direction)
            {
                case Direction.Left:
                case Direction.Right:
                    return new Vector3(0f, -shift * size.y, 0f);
                case Direction.Top:
                case Direction.Bottom:
                    return new Vector3(-shift * size.x, 0f, 0f);
                default:
                    return Vector3.zero;
            }
        }

        Vector2 Size() => RectTransform != null ? RectTransform.sizeDelta : Vector2.zero;

        static Vector3 Side(Direction side)
        {
            switch (side)
            {
                case Direction.Left: return Vector3.left;
                case Direction.Right: return Vector3.right;
                case Direction.Top: return Vector3.up;
                case Direction.Bottom: return Vector3.down;
                default: return Vector3.zero;
            }
        }
    }
}
