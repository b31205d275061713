/*
 * Shows a highlight over one service step while the pointer is on it and hands the step to the
 * tooltip displayer. The sprite and horizontal insets are chosen lazily on the first pointer
 * enter, from the step's position in the bar, and are kept afterwards. So SetService must have run
 * before that first enter.
 */
namespace Kingdom.Run.Service.Display
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using TPLib.UI.Tooltips;

    public class ServiceStepHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        #region #FIELDS_SECTION ▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂▂

        [Header("Settings")]
        [SerializeField] private float insideOffset = 9f;
        [SerializeField] private float outsideOffset = 3f;

        [Header("Links")]
        [SerializeField] private Image stepHoverImage = null;
        [SerializeField] private RectTransform stepHoverRect = null;
        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer = null;
        [SerializeField] private ServiceBarDisplay serviceBarDisplay = null;

        [Header("Sprites")]
        [SerializeField] private Sprite borderLeftSprite = null;
        [SerializeField] private Sprite borderRightSprite = null;
        [SerializeField] private Sprite borderSquareSprite = null;

        private bool isInited = false;
        private Service currentService = null;
        private ServiceStep currentServiceStep = null;
        private int currentServiceStepIndex = 0;

        #endregion

        public void OnPointerEnter(PointerEventData eventData)
        {
            // If no service is set yet, InitSprites leaves isInited false, so it is retried on the
            // next enter.
            if (!this.isInited) this.InitSprites();
            this.stepHoverImage.enabled = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            this.stepHoverImage.enabled = false;
        }
        public void SetService(Service service, ServiceStep serviceStep, int serviceStepIndex)
        {
            this.currentService = service;
            this.currentServiceStep = serviceStep;
            this.currentServiceStepIndex = serviceStepIndex;
            this.tooltipDisplayer.SetTooltipClient(serviceStep, allowEvenIfEmpty: true);
        }

        private void SetHorizontalValues(RectTransform rect, float left, float right)
        {
            rect.offsetMin = new Vector2(left, rect.offsetMin.y);
            // offsetMax.x is negated so that a positive right value insets the rect from its right
            // edge.
            rect.offsetMax = new Vector2(-right, rect.offsetMax.y);
        }

        private void InitSprites()
        {
            if (this.currentService == null) return;
            // The first step gets the left border, with the 3 outside offset on its left and the 9
            // inside offset on its right. A one-step bar also lands here.
            if (this.currentServiceStepIndex == 0)
            {
                this.stepHoverImage.sprite = this.borderLeftSprite;
                this.SetHorizontalValues(this.stepHoverRect, outsideOffset, insideOffset);
            }
            else if (this.currentServiceStepIndex == this.serviceBarDisplay.LinkedStepDisplayers.Count - 1)
            {
                this.stepHoverImage.sprite = this.borderRightSprite;
                this.SetHorizontalValues(this.stepHoverRect, insideOffset, outsideOffset);
            }
            else
            {
                this.stepHoverImage.sprite = this.borderSquareSprite;
                this.SetHorizontalValues(this.stepHoverRect, insideOffset, insideOffset);
            }
            this.isInited = true;
        }
    }
}
