/*
 * Foldable panel showing a married couple's history. While unfolded, it rebuilds one text block
 * from every history key each time the couple's history changes. ChangeCouple moves the event
 * subscription from the old couple to the new one but does not refresh on its own. The fold button
 * toggles the state, tweens position and fade, and refreshes on unfold, because refreshes are
 * skipped while folded. Each entry maps the names stored in its parameters back onto the couple's
 * owner and partner.
 */
using DG.Tweening;
using Kingdom.Application.Generic.Tween;
using Kingdom.Application.Localisation;
using Kingdom.Run.Couple;
using Kingdom.Run.Couple.DatingScene;
using Kingdom.Run.Town;
using System.Text;
using TMPro;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Couple.Display
{
    public class CoupleHistoricDisplay : DynamicLocalizedMonoBehaviour
    {
        // Members

        [SerializeField]
        private TextMeshProUGUI historicText;

        [SerializeField]
        [Tooltip("Used to refresh the position after adding a text key.")]
        private RectTransform contentRectTransform;

        [SerializeField]
        [Tooltip("Used for the fold animation.")]
        private RectTransform historicRectTransform;

        [SerializeField]
        private TweenMoveToSettings historicUnfoldTweenSettings;

        [SerializeField]
        private TweenMoveToSettings historicFoldTweenSettings;

        [SerializeField]
        private RectTransform historicFoldButtonFeedback;

        [SerializeField]
        private CanvasGroup scrollViewCanvasGroup;

        [SerializeField]
        private float fadeTweenDuration = 0.3f;

        [SerializeField]
        private Ease fadeTweenEasing = Ease.OutCubic;

        /// <summary>
        /// While true, Refresh does nothing, so the text can be stale until the panel is unfolded.
        /// </summary>
        private bool isFolded = false;

        /// <summary>
        /// Kept so the next click can kill a running move before starting a new one, so two tweens
        /// never drive the panel at once.
        /// </summary>
        private Tween foldTween;

        private Tween fadeTween;

        /// <summary>
        /// Reused across refreshes and cleared before each rebuild.
        /// </summary>
        private StringBuilder historicStringBuilder = new StringBuilder();

        // Read Only Values

        public bool IsFolded => isFolded;
        public MarriedCouple Couple { get; private set; }

        // Functions

        public void ChangeCouple(MarriedCouple newCouple)
        {
            // Returning early here prevents a second subscription to the same couple.
            if (newCouple == Couple)
            {
                return;
            }

            if (Couple != null)
            {
                // The old couple's history changes must stop refreshing this panel.
                Couple.CoupleHistory.OnHistoryChanged -= Refresh;
            }

            if (newCouple != null)
            {
                newCouple.CoupleHistory.OnHistoryChanged += Refresh;
            }

            Couple = newCouple;
        }

        public void OnHistoricButtonClick()
        {
            isFolded = !isFolded;

            // Move
            foldTween?.Kill();

            TweenMoveToSettings settings = isFolded ? historicFoldTweenSettings : historicUnfoldTweenSettings;

            // Moves to the anchored position of the settings' destination transform.
            foldTween = historicRectTransform.DOAnchorPos(settings.DestinationRectTransform.anchoredPosition, settings.TweenDuration).SetEase(settings.TweenEasing);

            // Runs after isFolded is updated; otherwise Refresh would still see the folded state
            // and skip.
            if (!isFolded)
            {
                Refresh();
            }

            // Fade
            fadeTween?.Kill();

            // The new fade starts from the current alpha, so a reversed click carries on smoothly.
            fadeTween = scrollViewCanvasGroup.DOFade(isFolded ? 0 : 1, fadeTweenDuration).SetEase(fadeTweenEasing);

            // Interactivity switches at once and does not wait for the fade to finish.
            scrollViewCanvasGroup.interactable = !isFolded;

            // Update the feedback's rotation
            Vector3 localEulerAngles = historicFoldButtonFeedback.localEulerAngles;
            // The feedback arrow sits at 0 degrees when folded and 180 when unfolded.
            historicFoldButtonFeedback.localEulerAngles = new Vector3(localEulerAngles.x, localEulerAngles.y,
                isFolded ? 0 : 180);
        }

        public void Refresh()
        {
            if (isFolded)
            {
                return;
            }

            RefreshText();
        }

        protected override void RefreshText()
        {
            if (Couple == null)
            {
                // With no couple the text is cleared.
                historicText.text = string.Empty;
                return;
            }

            historicStringBuilder.Clear();

            // One pooled actor list serves every entry and is released once, after the loop.
            TextFormattingManager.PooledListOfActors actorsData = TPSingleton<TextFormattingManager>.Instance.GetPooledListOfActorAndData();

            for (int i = 0; i < Couple.CoupleHistory.HistoryLocaKeys.Count; i++)
            {
                // A newline goes before every entry except the first, so three entries give two
                // line breaks.
                historicStringBuilder.Append((i > 0 ? "\n" : string.Empty) + FormatDateHistoryText(Localizer.Get(Couple.CoupleHistory.HistoryLocaKeys[i]), actorsData, Couple.CoupleHistory.HistoryLocaKeys[i]));
            }

            historicText.text = historicStringBuilder.ToString();

            actorsData.Release();

            // Refresh content position
            contentRectTransform.anchoredPosition = new Vector2(contentRectTransform.anchoredPosition.x, 0);
        }

        private string FormatDateHistoryText(string textToFormat, TextFormattingManager.PooledListOfActors actorsList, Localizer.ParameterizedLocalizationLine line)
        {
            // ActorA is the owner if the entry's first parameter equals the owner's first name,
            // and the partner otherwise. ActorB is the partner if the second parameter equals the
            // partner's first name, and the owner otherwise. An entry written from the partner's
            // side therefore swaps the roles.
            actorsList.ActorsData.Add(TPSingleton<TextFormattingManager>.Instance.GetPooledActorAndData(TownEvent.ActorId.ActorA, Couple.Owner.Identity.FirstName == line.parameters[0] ? Couple.Owner : Couple.Partner));
            actorsList.ActorsData.Add(TPSingleton<TextFormattingManager>.Instance.GetPooledActorAndData(TownEvent.ActorId.ActorB, Couple.Partner.Identity.FirstName == line.parameters[1] ? Couple.Partner : Couple.Owner));

            textToFormat = TPSingleton<TextFormattingManager>.Instance.TextFormatter.Format(textToFormat, actorsList.ActorsData);

            // ReleaseContent runs after each entry, so the shared list is reused for the next one.
            actorsList.ReleaseContent();

            return textToFormat;
        }
    }
}
