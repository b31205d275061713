// Stand-in for the DOTween plug-in (DG.Tweening.ShortcutExtensions and the UI/module shortcuts): the DO... methods on engine objects.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static readonly System.Random ShakeRandom = new System.Random();

        private static float Lerp(float a, float b, float t) => a + (b - a) * t;

        private static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));

        private static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t));

        private static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(getter, setter, endValue, duration, Lerp) { target = target };
        }

        private static Tweener Vector3Tween(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(getter, setter, endValue, duration, Lerp) { target = target };
        }

        private static Tweener Vector2Tween(object target, DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2>(getter, setter, endValue, duration, Lerp) { target = target };
        }

        /// <summary>Kills the running tweens whose target is this component and returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => target == null ? 0 : TweenManager.KillTarget(target, complete);

        // Transform

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3Tween(target, () => target.localScale, x => target.localScale = x, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localScale.y, y => { Vector3 s = target.localScale; target.localScale = new Vector3(s.x, y, s.z); }, endValue, duration);
        }

        /// <summary>
        /// DOTween's move, anchor and size shortcuts (DOMoveX, DOLocalMove, DOAnchorPos,
        /// DOSizeDelta and the like) take an optional snapping argument, which these stubs leave
        /// out, so the values here are never rounded.
        /// </summary>
        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.position.x, x => { Vector3 p = target.position; target.position = new Vector3(x, p.y, p.z); }, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.position.y, y => { Vector3 p = target.position; target.position = new Vector3(p.x, y, p.z); }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3Tween(target, () => target.localPosition, x => target.localPosition = x, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; target.localPosition = new Vector3(x, p.y, p.z); }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; target.localPosition = new Vector3(p.x, y, p.z); }, endValue, duration);
        }

        /// <summary>
        /// Pushes the scale towards start + punch and lets it spring back: `vibrato` swings that
        /// fade out over the duration, the swings back past the start scaled by `elasticity`;
        /// it ends at the start scale.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            // DOTween builds the punch as a path of keyframes, while this stub uses a fading sine
            // instead. With vibrato 10 there are 19 half-waves, sin(t·π·19)·(1−t), and the swings
            // below zero are scaled by elasticity clamped to [0, 1].
            int swings = Math.Max(vibrato, 1) * 2 - 1;
            float clampedElasticity = Mathf.Clamp01(elasticity);
            return new TweenerCore<Vector3>(() => target.localScale, x => target.localScale = x, punch, duration, (start, strength, t) =>
            {
                float wave = (float)Math.Sin(t * Math.PI * swings) * (1f - t);
                if (wave < 0f)
                    wave *= clampedElasticity;
                return new Vector3(start.x + strength.x * wave, start.y + strength.y * wave, start.z + strength.z * wave);
            }) { target = target, easeType = Ease.Linear };
        }

        /// <summary>Shakes the position around its start by up to `strength`, fading out, and ends at the start.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            // Vibrato and randomness are ignored here. DOTween shakes along a path of
            // vibrato-based points whose direction changes are limited by randomness; this stub
            // picks a fresh random offset per axis on each frame instead. With fadeOut the offset
            // stays within ±strength·(1−t), so at t = 0.75 each axis moves by at most
            // 0.25·strength.
            return new TweenerCore<Vector3>(() => target.position, x => target.position = x, strength, duration, (start, shake, t) =>
            {
                if (t >= 1f)
                    return start;
                float power = fadeOut ? 1f - t : 1f;
                float Next() => (float)(ShakeRandom.NextDouble() * 2.0 - 1.0) * power;
                Vector3 offset = new Vector3(shake.x * Next(), shake.y * Next(), shake.z * Next());
                if (snapping)
                    offset = new Vector3((float)Math.Round(offset.x), (float)Math.Round(offset.y), (float)Math.Round(offset.z));
                return new Vector3(start.x + offset.x, start.y + offset.y, start.z + offset.z);
            }) { target = target, easeType = Ease.Linear };
        }

        // RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Vector2Tween(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return Float(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Float(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return Vector2Tween(target, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration);
        }

        // Alpha

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Float(target, () => target.alpha, x => target.alpha = x, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, a => { Color c = target.color; target.color = new Color(c.r, c.g, c.b, a); }, endValue, duration);
        }
    }
}
