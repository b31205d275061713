/*
 * Shows a button only while a linked target reports that it is accessible to the player. Start
 * resolves the target from the serialized reference, subscribes to its change event and applies
 * the current state without animation. It then builds one reusable, paused DOTween sequence: a
 * fade to full alpha followed by a punch of the button's scale. Later changes arrive through
 * CheckAccessibleToPlayerChanged, which animates only the change to accessible; hiding is
 * immediate. OnDestroy unsubscribes from the target.
 */
namespace Kingdom.Run.Tutorial.Display {
	using Kingdom.Application.Generic;
	using DG.Tweening;
	using UnityEngine;

	public class TutorialAccessibleToPlayerButtonDisplay : MonoBehaviour {
		[SerializeField] [SerializeReference] private TutorialAccessibleToPlayerTarget accessibleToPlayerTarget;
		[SerializeField] private RectTransform buttonRectTransform;
		[SerializeField] private CanvasGroup canvasGroup;
		[SerializeField] private float fadeDuration = 0.5f;
		[SerializeField] private Ease fadeEasing = Ease.Linear;

		[Space]

		[SerializeField] [Range(0f, 2f)] private float punchStrength = 0.4f;
		[SerializeField] [Range(0f, 3f)] private float punchDuration = 0.3f;

		private IAccessibleToPlayer accessibleToPlayer;
		private bool isAccessibleToPlayerInitialized;
		private bool isAccessibleToPlayer;

		private Sequence displaySequence;
		private bool isPlayingSequence;

		protected void CheckAccessibleToPlayerChanged(bool isAccessible) {
			ChangeDisplay(isAccessible, true);
		}

		protected void ChangeDisplay(bool isAccessible, bool useTween = false) {
			// Repeated states are skipped only once Start has finished, so the first call from
			// Start always applies the state, even when it matches the field's default of false.
			if (isAccessibleToPlayerInitialized && isAccessibleToPlayer == isAccessible) {
				return;
			}

			StopSequence();

			if (useTween && isAccessible) {
				buttonRectTransform.gameObject.SetActive(true);
				// Input stays blocked while the fade plays; OnDisplaySequenceComplete turns it
				// back on.
				canvasGroup.interactable = false;
				canvasGroup.blocksRaycasts = false;
				canvasGroup.alpha = 0f;

				PlaySequence();
			}
			else {
				canvasGroup.alpha = isAccessible ? 1f : 0f;
				canvasGroup.interactable = isAccessible;
				canvasGroup.blocksRaycasts = isAccessible;
			}

			isAccessibleToPlayer = isAccessible;
		}

		private void OnDestroy() {
			if (accessibleToPlayer != null) {
				accessibleToPlayer.OnIsAccessibleToPlayerChanged -= CheckAccessibleToPlayerChanged;
			}
		}

		private void OnDisplaySequenceComplete() {
			canvasGroup.interactable = true;
			canvasGroup.blocksRaycasts = true;
		}

		private void PlaySequence() {
			if (isPlayingSequence) {
				return;
			}

			isPlayingSequence = true;
			displaySequence.Restart();
		}

		private void StopSequence() {
			if (!isPlayingSequence) {
				return;
			}

			isPlayingSequence = false;

			displaySequence.Pause();
			transform.localScale = Vector3.one;
			canvasGroup.alpha = 1f;
		}

		private void Start() {
			isPlayingSequence = false;
			accessibleToPlayer = accessibleToPlayerTarget?.GetAccessibleToPlayerTarget();
			if (accessibleToPlayer != null) {
				accessibleToPlayer.OnIsAccessibleToPlayerChanged += CheckAccessibleToPlayerChanged;
				ChangeDisplay(accessibleToPlayer.IsAccessibleToPlayer);

				displaySequence = DOTween.Sequence();
				// Auto-kill is off so that PlaySequence can Restart the same sequence each time
				// the button reappears.
				displaySequence.SetAutoKill(false);
				displaySequence.Pause();
				displaySequence.Append(canvasGroup.DOFade(1f, fadeDuration).SetEase(fadeEasing));
				// Append returns the sequence, so OnComplete fires after the punch ends; the punch
				// uses one vibration with 0.1 elasticity.
				displaySequence.Append(buttonRectTransform.DOPunchScale(Vector3.one * punchStrength, punchDuration, 1, 0.1f)).OnComplete(OnDisplaySequenceComplete);
			}

			isAccessibleToPlayerInitialized = true;
		}
	}
} // namespace Kingdom.Run.Tutorial.Display
