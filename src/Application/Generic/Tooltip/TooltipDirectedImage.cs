/*
 * Swaps an image's sprite to match the direction of a DirectedFollowElement found in a parent.
 * Start stores the sprite set in the scene as the default, subscribes to direction changes and
 * applies the current direction at once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TPLib.UI;

namespace Kingdom.Application.Generic.Tooltip
{
    public class TooltipDirectedImage : MonoBehaviour
    {
        [SerializeField]
        private Image imageToChange;
        [SerializeField]
        private Sprite spriteRight;
        [SerializeField]
        private Sprite spriteBottom;
        [SerializeField]
        private Sprite spriteLeft;
        [SerializeField]
        private Sprite spriteTop;

        /// <summary>
        /// The sprite the image had at Start, used for Direction.None and whenever the chosen
        /// direction sprite is not assigned.
        /// </summary>
        private Sprite defaultSprite;

        private void Refresh(Direction direction)
        {
            switch (direction)
            {
                case Direction.None:
                    imageToChange.sprite = defaultSprite;
                    break;

                case Direction.Left:
                    imageToChange.sprite = spriteLeft;
                    break;

                case Direction.Top:
                    imageToChange.sprite = spriteTop;
                    break;

                case Direction.Right:
                    imageToChange.sprite = spriteRight;
                    break;

                case Direction.Bottom:
                    imageToChange.sprite = spriteBottom;
                    break;

                default:
                    break;
            }
            // An unassigned direction sprite falls back to the default; for example, leaving
            // spriteTop empty gives the default sprite for Direction.Top.
            if(imageToChange.sprite == null)
            {
                imageToChange.sprite = defaultSprite;
            }
        }

        private void Start()
        {
            // Must be stored before the first Refresh, or the fallback would have nothing to
            // restore.
            defaultSprite = imageToChange.sprite;
            var directedFollowElement = GetComponentInParent<DirectedFollowElement>();

            if (directedFollowElement != null)
            {
                directedFollowElement.OnDirectionChanged += Refresh;

                Refresh(directedFollowElement.Direction);
            }

        }


    }

}
