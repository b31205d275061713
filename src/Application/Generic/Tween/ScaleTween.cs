/*
 * Plays a punch-scale on target each time PlayAnim is called. If an earlier punch exists, it is
 * killed and the scale is reset to one first, so repeated calls do not leave a scale offset from
 * an interrupted punch.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Application.Generic.Tween
{
    public class ScaleTween : MonoBehaviour
    {
        [SerializeField] RectTransform target = null;

        [SerializeField] [Range(0, 2)] float punchStrength = 0.3f;
        [SerializeField] [Range(0, 3)] float punchDuration = 0.5f;
        [SerializeField] Ease easing = Ease.InOutBack;

        DG.Tweening.Tween tween;

        public void PlayAnim()
        {
            if (tween != null)
            {
                tween.Kill();
                target.localScale = Vector3.one;
            }

            // The punch uses vibrato 2 and elasticity 0.2. tween keeps its value after finishing,
            // so every later call also resets the scale before punching.
            tween = target?.DOPunchScale(Vector3.one * punchStrength, punchDuration, 2, 0.2f).SetEase(easing);
        }
    }

}
