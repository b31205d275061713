/*
 * Shows one dating scene choice. The background holds the choice text, formatted with the
 * villagers in the scene, and the button holds a numbered label. The background sprite switches
 * between default and hovered when asked. Init stores the key, index and villagers, then builds
 * both texts. RefreshText rebuilds them from those stored values.
 */
using Kingdom.Application.Localisation;
using Kingdom.Run.Couple.DatingScene;
using Kingdom.Run.Villager;
using TMPro;
using TPLib;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Couple.DatingPopup.DatingScene
{
    public class DatingPopupSceneChoiceButton : DynamicLocalizedMonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI choiceBackgroundText;
        [SerializeField] private Image choiceBackgroundImg;
        [SerializeField] private Sprite choiceBackgroundDefaultBG;
        [SerializeField] private Sprite choiceBackgroundHoveredBG;
        [SerializeField] private TextMeshProUGUI choiceButtonText;
        [SerializeField] private string choiceButtonTextKey;

        /// <summary>
        /// This is zero-based, so index 0 is shown as choice 1.
        /// </summary>
        private int choiceIndex;
        private string choiceTextKey;
        /// <summary>
        /// Passed to TextFormattingManager so that villager-dependent parts of the choice text can
        /// be filled in.
        /// </summary>
        private Villager.Villager[] villagers;

        public void Init(string newChoiceTextKey, int newChoiceIndex, Villager.Villager[] newVillagers)
        {
            this.choiceTextKey = newChoiceTextKey;
            this.choiceIndex = newChoiceIndex;
            this.villagers = newVillagers;

            // Called after all three fields are set, because RefreshText reads each of them.
            RefreshText();
        }

        public void SetChoiceBackgroundDefault()
        {
            this.choiceBackgroundImg.sprite = this.choiceBackgroundDefaultBG;
        }

        public void SetChoiceBackgroundHovered()
        {
            this.choiceBackgroundImg.sprite = this.choiceBackgroundHoveredBG;
        }

        protected override void RefreshText()
        {
            // An empty key leaves the background text as it was. The numbered button label is
            // still rebuilt.
            if (string.IsNullOrEmpty(this.choiceTextKey) == false)
            {
                this.choiceBackgroundText.text = TPSingleton<TextFormattingManager>.Instance.Format(Localizer.Get(this.choiceTextKey), this.villagers);
            }
            
            this.choiceButtonText.text = Localizer.Format(this.choiceButtonTextKey, this.choiceIndex + 1);
        }
    }
}
