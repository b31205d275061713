/*
 * Scales a RectTransform up to scaleValue when the pointer enters and back to one when it leaves,
 * using DOTween with the same duration and ease both ways. Each handler kills the running tween
 * first, so quick enter/exit pairs never run two scale tweens at once. The new tween starts from
 * whatever scale the killed one had reached.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace Kingdom.Application.Generic.Tween 
{
    public class RescaleMouseHover : SerializedMonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [FormerlySerializedAs("warningRectTransform")] [SerializeField] RectTransform rectTransform = null;
        /// <summary>
        /// DOScale with a float sets all three axes to this value, so 1.2 means 120% on x, y and z.
        /// </summary>
        [SerializeField] [Range(0, 3)] float scaleValue = 1.2f;
        [SerializeField] [Range(0, 3)] float scaleDuration = 0.3f;
        [SerializeField] Ease scaleEase = Ease.OutCubic;

        DG.Tweening.Tween scale;

        public void OnPointerEnter(PointerEventData eventData)
        {
            scale?.Kill();
            if (rectTransform != null) scale = rectTransform.DOScale(scaleValue, scaleDuration).SetEase(scaleEase);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            scale?.Kill();
            if (rectTransform != null) scale = rectTransform.DOScale(Vector3.one, scaleDuration).SetEase(scaleEase);
        }
    }
}
