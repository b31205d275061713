/*
 * Scrolls a ScrollRect vertically by fixed steps of its normalized position. Steps come from the
 * mouse wheel, or from the Vertical input axis each frame at a reduced speed. SetScrollRect must
 * be called before any update or scroll event, since every step dereferences the stored
 * ScrollRect.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kingdom.Run.TownEvent.EventTooltip
{
    public class EventChoiceTooltipScrollView : SerializedMonoBehaviour, IScrollHandler
    {
        [SerializeField] private float scrollSpeed = 0.1f;
        /// <summary>
        /// With the defaults, a held key moves 0.1 × 0.1 = 0.01 of the normalized range per frame,
        /// so keyboard speed depends on frame rate.
        /// </summary>
        [SerializeField] private float keyboardScrollSpeedMultiplicator = 0.1f;

        private UnityEngine.UI.ScrollRect scrollRect { get; set; }

        public void Update()
        {
            if (Input.GetAxis("Vertical") < 0)
            {
                ScrollDownWithMultiplicator(keyboardScrollSpeedMultiplicator);
            }
            else if (Input.GetAxis("Vertical") > 0)
            {
                ScrollUpWithMultiplicator(keyboardScrollSpeedMultiplicator);
            }
        }

        public void SetScrollRect(ScrollRect scrollRect)
        {
            this.scrollRect = scrollRect;
        }
        
        public void OnScroll(PointerEventData eventData)
        {
            // Matches only a purely vertical wheel delta, whose normalized y is exactly 1 or -1;
            // diagonal deltas do nothing.
            switch (eventData.scrollDelta.normalized.y)
            {
                case 1:
                    ScrollUp();
                    break;
                case -1:
                    ScrollDown();
                    break;
            }
        }

        public void ScrollUp()
        {
            ScrollUpWithMultiplicator();
        }
        
        public void ScrollDown()
        {
            ScrollDownWithMultiplicator();
        }

        public void ScrollUpWithMultiplicator(float multiplicator = 1)
        {
            // A larger normalized y means closer to the top in a ScrollRect. One wheel step moves
            // 0.1 with the defaults.
            scrollRect.normalizedPosition = new Vector2(scrollRect.normalizedPosition.x, scrollRect.normalizedPosition.y + scrollSpeed*multiplicator);
        }
        
        public void ScrollDownWithMultiplicator(float multiplicator = 1)
        {
            scrollRect.normalizedPosition = new Vector2(scrollRect.normalizedPosition.x, scrollRect.normalizedPosition.y - scrollSpeed*multiplicator);
        }
    }
}
