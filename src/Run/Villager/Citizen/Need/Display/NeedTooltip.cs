/*
 * Tooltip panel describing one QuantifiedNeed: a title, the amount of resource needed, and the
 * satisfied and unsatisfied effect descriptions laid into fixed pools of text fields. SetContent
 * only stores the need, and the text is written when the base class refreshes content. It also
 * redraws on a language change while it has follow data, and it can be displayed only while a need
 * is linked.
 */
using Kingdom.Run.Villager.Citizen.Need.NeedEffect;
using TMPro;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using UnityEngine;

namespace Kingdom.Run.Villager.Citizen.Need.Display
{
    public class NeedTooltip : TooltipBase
    {
        [SerializeField]
        private TextMeshProUGUI titleText;
        [SerializeField]
        private TextMeshProUGUI resourceText;
        [SerializeField]
        private TextMeshProUGUI satisfiedTitleText;
        [SerializeField]
        private TextMeshProUGUI[] satisfiedEffectTexts;
        [SerializeField]
        private TextMeshProUGUI unsatisfiedTitleText;
        [SerializeField]
        private TextMeshProUGUI[] unsatisfiedEffectTexts;

        /// <summary>
        /// Null when the follow element is not a DirectedFollowElement.
        /// </summary>
        public DirectedFollowElement DirectedFollowElement => FollowElement as DirectedFollowElement;

        public QuantifiedNeed LinkedNeed { get; private set; } = null;

        public void SetContent(QuantifiedNeed newNeed)
        {
            // Storing the need does not redraw anything; the text changes on the next content
            // refresh.
            if (newNeed == LinkedNeed)
            {
                return;
            }

            LinkedNeed = newNeed;
        }

        #region Unity's Methods
        protected override void Awake()
        {
            base.Awake();

            // Subscribed here and removed in OnDestroy, so a destroyed tooltip no longer receives
            // language changes.
            Localizer.onLocalize += RefreshTextAndMove;
        }
        #endregion Unity's Methods

        #region Inheritance
        protected override bool CanBeDisplayed()
        {
            return LinkedNeed != null;
        }
        protected override void RefreshContent()
        {
            RefreshText();
        }
        #endregion Inheritance

        #region Internal
        private void OnDestroy()
        {
            Localizer.onLocalize -= RefreshTextAndMove;
        }
        private void RefreshText()
        {
            if (LinkedNeed == null)
            {
                return;
            }

            titleText.text = Localizer.Format("Need_Tooltip_Title", Localizer.Get(LinkedNeed.Need.ResourceNeeded.NameLocaKey));
            // The final amount needed and the localized resource name fill the format arguments.
            resourceText.text = Localizer.Format("Need_Tooltip_Resource", LinkedNeed.FinalAmountNeeded, Localizer.Get(LinkedNeed.Need.ResourceNeeded.NameLocaKey));

            // The section title is hidden when the effects list is null or empty.
            bool satisfiedEffectsEnable = LinkedNeed.Need.SatisfiedEffects != null && LinkedNeed.Need.SatisfiedEffects.Length > 0;
            satisfiedTitleText.gameObject.SetActive(satisfiedEffectsEnable);
            // Field i is shown only if effect i exists. For example, with 4 fields and 2 effects,
            // fields 0 and 1 are filled and fields 2 and 3 are hidden. Effects beyond the number
            // of fields are not shown.
            for (int i = 0; i < satisfiedEffectTexts.Length; i++)
            {
                satisfiedEffectTexts[i].gameObject.SetActive(satisfiedEffectsEnable && i < LinkedNeed.Need.SatisfiedEffects.Length);
                if (satisfiedEffectsEnable && i < LinkedNeed.Need.SatisfiedEffects.Length)
                {
                    satisfiedEffectTexts[i].text = LinkedNeed.Need.SatisfiedEffects[i].EffectDescLocalised;
                }
            }

            bool unsatisfiedEffectsEnable = LinkedNeed.Need.UnsatisfiedEffects != null && LinkedNeed.Need.UnsatisfiedEffects.Length > 0;
            unsatisfiedTitleText.gameObject.SetActive(unsatisfiedEffectsEnable);
            for (int i = 0; i < unsatisfiedEffectTexts.Length; i++)
            {
                unsatisfiedEffectTexts[i].gameObject.SetActive(unsatisfiedEffectsEnable && i < LinkedNeed.Need.UnsatisfiedEffects.Length);
                if (unsatisfiedEffectsEnable && i < LinkedNeed.Need.UnsatisfiedEffects.Length)
                {
                    unsatisfiedEffectTexts[i].text = LinkedNeed.Need.UnsatisfiedEffects[i].EffectDescLocalised;
                }
            }
        }
        private void RefreshTextAndMove()
        {
            // Redraws only while follow data is set.
            if (DirectedFollowElement.CurrentFollowDatas != null)
            {
                Refresh();
            }
        }
        #endregion Internal
    }
}
