/*
 * Pointer hover effect: entering scales warningRectTransform to scaleValue on all axes, and
 * leaving scales it back to one. Both take scaleDuration with scaleEase. Each starts from the
 * current scale because any running tween is killed first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Kingdom.Application.Generic.Notification
{
    public class WarningFeedback : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        // ---------------------- Serializable ---------------------- //
        [SerializeField, Range(0, 3)]
        private float scaleValue = 1.2f;
        [SerializeField, Range(0, 3)]
        private float scaleDuration = 0.3f;
        [SerializeField]
        private Ease scaleEase = Ease.OutCubic;
        
        [SerializeField]
        private RectTransform warningRectTransform;
        // ---------------------------------------------------------- //


        private DG.Tweening.Tween warningScale;
        
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Killing the stored tween stops an enter and an exit tween from running at the same
            // time.
            warningScale?.Kill();
            if (warningRectTransform != null)
                warningScale = warningRectTransform.DOScale(scaleValue, scaleDuration).SetEase(scaleEase);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            warningScale?.Kill();
            if (warningRectTransform != null)
                warningScale = warningRectTransform.DOScale(Vector3.one, scaleDuration).SetEase(scaleEase);
        }
    }
}
