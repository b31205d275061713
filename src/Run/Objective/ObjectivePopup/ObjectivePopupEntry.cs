/*
 * Shows one objective as a row in the objectives popup. ChangeObjective binds the row to an
 * objective and subscribes Refresh to its condition's update event, so the row redraws itself as
 * progress changes. RefreshContent toggles the seals, reward visuals and progress bar, and
 * RefreshText fills the localized title, description and prestige reward. The detailed visuals and
 * the event link apply only to objectives with exactly one condition.
 */
using DG.Tweening;
using Framework;
using Kingdom.Application.Localisation;
using Kingdom.Run.Objective;
using Kingdom.Run.Objective.ObjectiveCondition;
using TMPro;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Objective.ObjectivePopup
{
    public class ObjectivePopupEntry : DynamicLocalizedMonoBehaviour
    {
        // Components
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private TextMeshProUGUI titleText = default;
        [SerializeField] private TextMeshProUGUI descriptionText = default;
        [SerializeField] private Image spriteIcon = default;
        [SerializeField] private CanvasGroup descriptionCanvasGroup = default;
        [SerializeField] private Transform objectifBackgroundTransform;
        [SerializeField] private GameObject progressBar = default;
        [SerializeField] private GameObject successText = default;
        [SerializeField] private GameObject rewardCompleted = default;
        [SerializeField] private GameObject rewardNotCompleted = default;
        [SerializeField] private TextMeshProUGUI progressBarText = default;
        [SerializeField] private Image progressBarFGImg = default;
        [SerializeField] private TextMeshProUGUI prestigeAmountText = default;
        [SerializeField] private TextMeshProUGUI prestigeCompletedAmountText = default;
        [SerializeField] private GameObject objectiveCompletedSeal = default;
        [SerializeField] private GameObject objectiveNotCompletedSeal = default;
        [SerializeField] private RectTransform titleRectTransform;
        [SerializeField] private RectTransform sealRectTransform;
        
        public Objective LinkedObjective { get; protected set; }

        public RectTransform RectTransform => rectTransform;

        /// <summary>
        /// The old objective's listener must be removed before the reference is replaced, because
        /// RemoveConditionsEvents reads LinkedObjective. Passing the same objective again does
        /// nothing.
        /// </summary>
        public void ChangeObjective(Objective newObjective)
        {
            if (LinkedObjective != newObjective)
            {
                if (LinkedObjective != null)
                {
                    RemoveConditionsEvents();
                }
                
                LinkedObjective = newObjective;

                if (LinkedObjective != null)
                {
                    AddConditionsEvents();
                }
            }
        }

        #region Refresh
        public void Refresh()
        {
            if (LinkedObjective == null)
            { return; }

            RefreshContent();
            RefreshText();
        }

        protected void RefreshContent()
        {
            objectiveCompletedSeal.SetActive(LinkedObjective.IsCompleted);
            objectiveNotCompletedSeal.SetActive(!LinkedObjective.IsCompleted);
            
            rewardCompleted.SetActive(LinkedObjective.IsCompleted);
            rewardNotCompleted.SetActive(!LinkedObjective.IsCompleted);

            // Progress, icon, description fade and background offset are set only for
            // single-condition objectives. Other objectives get only the seal and reward toggles
            // above.
            if (LinkedObjective.Conditions != null && LinkedObjective.Conditions.Length == 1)
            {
                ObjectiveCondition.ObjectiveCondition mainCondition = LinkedObjective.Conditions[0];

                float progress = 0;
                if (LinkedObjective.Conditions[0].HasProgressValue && !LinkedObjective.IsCompleted)
                {
                    // Progress is clamped to the maximum. For example, current 7 and max 5 give a
                    // fill of 5 / 5 = 1 and the text "5 / 5".
                    progress = Mathf.Min(mainCondition.ProgressCurrentValue, mainCondition.ProgressMaxValue);
                    progressBar.SetActive(true);
                    successText.SetActive(false);
                    progressBarFGImg.fillAmount = progress / mainCondition.ProgressMaxValue;
                    progressBarText.text = $"{progress} / {mainCondition.ProgressMaxValue}";
                }
                else
                {
                    // Conditions without a progress value, and completed objectives, show the
                    // success text instead of the bar.
                    progressBar.SetActive(false);
                    successText.SetActive(true);
                }
                
                spriteIcon.sprite = LinkedObjective.IsCompleted ? LinkedObjective.SpriteIconCompleted : LinkedObjective.SpriteIconNotCompleted;
                spriteIcon.SetNativeSize();
                
                // Completed objectives have a half-transparent description, and their background
                // is raised by 25 units below.
                descriptionCanvasGroup.alpha = LinkedObjective.IsCompleted ? 0.5f : 1;

                objectifBackgroundTransform.localPosition = new Vector3(objectifBackgroundTransform.localPosition.x, LinkedObjective.IsCompleted ? 25 : 0, objectifBackgroundTransform.localPosition.z);
            }
        }
        #endregion

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Highlight()
        {
             // Both punches wait 0.7 s, then scale by up to 0.3 over 0.4 s.
             float waitTime = .7f;
             float scaling = .3f;
             float time = .4f;
             
             titleRectTransform.DOPunchScale(Vector3.one * scaling, time).SetDelay(waitTime);
             sealRectTransform.DOPunchScale(Vector3.one * scaling, time).SetDelay(waitTime);
        }
        
        #region Destroy
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Unsubscribes so the condition's event does not keep calling Refresh on a destroyed
            // entry.
            RemoveConditionsEvents();
        }
        #endregion
        
        #region Localisation
        protected override void RefreshText()
        {
            if (LinkedObjective == null)
            { return; }

            // The description stays empty unless the objective has exactly one condition.
            string linkedConditionDescription = string.Empty;
            
            if (LinkedObjective.Conditions != null && LinkedObjective.Conditions.Length == 1)
            {
                linkedConditionDescription = LinkedObjective.Conditions[0].GetLocalizedDescription();
            }

            titleText.text = Localizer.Get(LinkedObjective.NameLocaKey);
            descriptionText.text = linkedConditionDescription;

            prestigeAmountText.text = LinkedObjective.Difficulty.PrestigeAmountReward.ShowAsBonus(true);
            prestigeCompletedAmountText.text = LinkedObjective.Difficulty.PrestigeAmountReward.ShowAsBonus(true);
        }
        #endregion

        #region Conditions Events
        private void AddConditionsEvents()
        {
            // Completed objectives are not subscribed, so they stop redrawing on condition
            // updates. RemoveConditionsEvents still tries to unsubscribe them, which has no effect
            // when nothing was added.
            if (LinkedObjective != null && !LinkedObjective.IsCompleted)
            {
                if (LinkedObjective.Conditions != null && LinkedObjective.Conditions.Length == 1)
                {
                    LinkedObjective.Conditions[0].OnConditionUpdated += Refresh;
                }
            }
        }

        private void RemoveConditionsEvents()
        {
            if (LinkedObjective != null)
            {
                if (LinkedObjective.Conditions != null && LinkedObjective.Conditions.Length == 1)
                {
                    LinkedObjective.Conditions[0].OnConditionUpdated -= Refresh;
                }
            }
        }
        #endregion
    }
}
