/*
 * Follow element that places its UI at the screen point of a world target seen through the main
 * camera. Until Start has found a camera it uses the base move, and without a target it follows
 * the mouse.
 */
using UnityEngine;
using TPLib.UI;

namespace Kingdom.Application.Generic.Tooltip
{
    public class WorldToScreenFollowElement : DirectedFollowElement
    {
        private Camera worldCamera;

        public override void AutoMove()
        {
            if(worldCamera == null)
            {
                base.AutoMove();
                return;
            }

            Vector3 allOffset = GetDirectionOffset();
            allOffset += GetAlignmentOffset();

            if (CurrentFollowDatas.FollowTarget != null)
            {
                // The direction and alignment offsets are subtracted, scaled by the x of
                // lossyScale when the follow data asks for it.
                Vector3 newPos = worldCamera.WorldToScreenPoint(CurrentFollowDatas.FollowTarget.position) - (CurrentFollowDatas.OffsetAffectedByScale ? allOffset * transform.lossyScale.x : allOffset);
                SetPosition(newPos);
            }
            else
            {
                SetPosition(UnityEngine.Input.mousePosition);
            }
        }

        private void Start()
        {
            worldCamera = Camera.main;
        }
    }
}
