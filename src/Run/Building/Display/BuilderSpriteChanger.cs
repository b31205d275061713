/*
 * Swaps the attached Image to builderSprite while the builder has any assigned tickets, and back
 * to the sprite it had at Start when none remain. Only the assigned-tickets event drives it, and
 * the previous-state flag limits work to switches between zero and nonzero. Start makes no initial
 * ChangeSprite call, so the authored sprite shows until the first event.
 */
using UnityEngine;
using UnityEngine.UI;

using TPLib;

using DG.Tweening;

using Kingdom.Run.Town;

namespace Kingdom.Run.Building.Display
{
    [RequireComponent(typeof(Image))]
    public class BuilderSpriteChanger : MonoBehaviour
    {
        [SerializeField] private Sprite builderSprite;

        [Space(25)]

        private Image spriteImage;
        private Sprite initSprite;

        private bool previousHasSomeAssignedTickets;

        private void ChangeSprite()
        {
            bool hasSomeAssignedTickets = TownManager.Instance.BuildingOwner.Builder.AssignedTickets > 0;

            if (hasSomeAssignedTickets != previousHasSomeAssignedTickets)
            {
                spriteImage.sprite = hasSomeAssignedTickets ? builderSprite : initSprite;
                // A null chosen sprite hides the Image instead of drawing a blank quad, for
                // example when builderSprite is unassigned or the image started without a sprite.
                spriteImage.enabled = spriteImage.sprite != null;

                previousHasSomeAssignedTickets = hasSomeAssignedTickets;
            }
        }
        private void OnDestroy()
        {
            if (TownManager.Exist())
            {
                TownManager.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged -= ChangeSprite;
            }
        }

        private void Start()
        {
            spriteImage = GetComponent<Image>();
            // Captured once, before subscribing, as the sprite restored when the count returns to
            // zero.
            initSprite = spriteImage.sprite;

            TownManager.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged += ChangeSprite;
        }
    }
}
