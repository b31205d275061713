/*
 * Shows a fading loading overlay while the scene loader loads, and cycles through random localized
 * sentences until loading ends. Start subscribes Show and Hide to the loader's start and finish
 * events, and OnDestroy removes those subscriptions. Show fades the overlay in, picks one sentence
 * pool at random and starts a coroutine that swaps the sentence with a scale punch after each of
 * the pool's delays. Hide fades the overlay out and stops that coroutine.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TPLib.Debugging.Console;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Application.Loading
{
	public class LoadingOverlayDisplayer : MonoBehaviour
	{
		#region Constants.

		public static class Constants
		{
			public const string IsLoadingAnimatorParam = "isLoading";
		}

		#endregion



		#region Fields.

		[SerializeField]
		private List<LoadingSentencesPool> loadingSentencesPool = new();

		[SerializeField]
		private CanvasGroup loadingCanvasGroup;

		[SerializeField]
		private Animator loadingAnimator;

		[SerializeField]
		[Range(0.1f, 3f)]
		private float fadeDuration = .5f;

		[SerializeField]
		private Ease fadeEasing = Ease.OutCubic;

		[SerializeField]
		private TMPro.TMP_Text loadedSentence;

		[SerializeField]
		[Range(0.1f, 3f)]
		private float scaleEffectIntensity = 1.2f;

		[SerializeField]
		[Range(0.01f, .5f)]
		private float scaleEffectTimer = 0.15f;

		private Coroutine displaySentenceCoroutine;

		private bool isShown;

		private Tween loadingFadeTween;

		private Tween loadingPunchTween;

		private int randomPool;

		#endregion



		#region Methods.

		[ContextMenu("Show")]
		public void Show()
		{
			Display();
			// The pool is chosen once per Show, so every sentence during one loading comes from
			// the same pool.
			randomPool = GetRandomLoadingPool();
			loadingSentencesPool[randomPool].Init();
			displaySentenceCoroutine = StartCoroutine(DisplayNewLoadingSentence());
		}

		[ContextMenu("Hide")]
		public void Hide()
		{
			Display(false) ;
			if (displaySentenceCoroutine != null)
				StopCoroutine(displaySentenceCoroutine);
		}

		private void Display(bool show = true)
		{
			// Calling Show while already shown, or Hide while already hidden, does not restart the
			// fade.
			if (show == isShown)
				return;

			loadingFadeTween?.Kill();

			var target = show ? 1f : 0f;
			// The alpha is first snapped to the opposite end, so the fade always runs its full
			// range: 0 to 1 when showing, 1 to 0 when hiding.
			loadingCanvasGroup.alpha = !show ? 1f : 0f;
			loadingFadeTween = loadingCanvasGroup.DOFade(target, fadeDuration).SetEase(fadeEasing);
			loadingAnimator.SetBool(Constants.IsLoadingAnimatorParam, show);
			// The overlay blocks clicks only while it is shown.
			loadingCanvasGroup.blocksRaycasts = show;
			this.isShown = show;
		}

		private void OnDestroy()
		{
			if(TPSingleton<Generic.SceneLoader>.Exist())
			{
				TPSingleton<Generic.SceneLoader>.Instance.OnStartLoading -= Show;
				TPSingleton<Generic.SceneLoader>.Instance.OnFinishLoading -= Hide;
			}
		}

		private int GetRandomLoadingPool()
		{
			return Random.Range(0, loadingSentencesPool.Count);
		}

		private IEnumerator DisplayNewLoadingSentence()
		{
			while (true)
			{
				loadedSentence.text = Localizer.Get(loadingSentencesPool[randomPool].GetLoadedSentences());
				// The previous punch is killed and the scale is reset before the new punch starts,
				// so each punch begins from unit scale.
				loadingPunchTween?.Kill();
				loadedSentence.transform.localScale = Vector3.one;
				// Punches by scaleEffectIntensity on every axis over scaleEffectTimer seconds,
				// with zero vibrato and elasticity.
				loadingPunchTween = loadedSentence.transform.DOPunchScale(Vector3.one * scaleEffectIntensity, scaleEffectTimer, 0, 0f);
				// The loop never ends on its own; only Hide's StopCoroutine or the object's
				// destruction stops it.
				yield return new WaitForSeconds(loadingSentencesPool[randomPool].Delay);
			}
		}

		private void Start()
		{
			TPSingleton<Generic.SceneLoader>.Instance.OnStartLoading += Show;
			TPSingleton<Generic.SceneLoader>.Instance.OnFinishLoading += Hide;
		}

		#endregion



		#region Debug shortcuts.

		[DevConsoleCommand("LoadingShow")]
		public static void DBG_LoadingShow()
		{
			// Debug commands reach the overlay through the scene loader's reference rather than
			// through an instance of their own.
			TPSingleton<Generic.SceneLoader>.Instance.LoadingOverlayDisplayer.Show();
		}

		[DevConsoleCommand("LoadingHide")]
		public static void DBG_LoadingHide()
		{
			TPSingleton<Generic.SceneLoader>.Instance.LoadingOverlayDisplayer.Hide();
		}

		#endregion
	}
}
