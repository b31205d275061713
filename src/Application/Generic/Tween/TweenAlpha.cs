/*
 * Fades a CanvasGroup in or out and switches its raycast blocking and interactivity along with it.
 * CurrentState remembers the last requested state, so Display calls that repeat it are ignored
 * unless force is set. Start forces defaultState, so the fade and input flags are applied even
 * when defaultState equals CurrentState's initial false.
 */
using UnityEngine;
using System;
using DG.Tweening;
using Random = UnityEngine.Random;
using TPLib;

namespace Kingdom.Application.Generic.Tween
{
    public class TweenAlpha : MonoBehaviour
    {
        public CanvasGroup CanvasGroup { get { return canvasGroup; } }
        public float TweenDuration { get { return tweenDuration; } }
        public Ease TweenEasing { get { return tweenEasing; } }
        public bool CurrentState { get; set; }

        [SerializeField] private CanvasGroup canvasGroup = null;
        [SerializeField] private float tweenDuration = 0f;
        [SerializeField] private Ease tweenEasing = Ease.InOutBack;
        [SerializeField] bool defaultState = false;

        DG.Tweening.Tween tween;

        public void Display(bool state, bool force = false)
        {
            if (state == CurrentState && !force) { return; }
            tween?.Kill();
            tween = null;

            CurrentState = state;
            tween = canvasGroup.DOFade(state ? 1 : 0, tweenDuration).SetEase(tweenEasing);
            tween.Play();
            // Input flags change at once rather than when the fade ends, so a group that is fading
            // out stops taking clicks straight away.
            canvasGroup.blocksRaycasts = state;
            canvasGroup.interactable = state;
        }

        void Start()
        {
            Display(defaultState, true);
        }
    }
}
