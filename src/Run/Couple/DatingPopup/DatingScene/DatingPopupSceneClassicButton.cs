/*
 * A plain localized button that can show or hide its whole GameObject. Init stores the text key
 * and applies it, and RefreshText reapplies the stored key.
 */
using Kingdom.Application.Localisation;
using TMPro;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup.DatingScene
{
    public class DatingPopupSceneClassicButton : DynamicLocalizedMonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI buttonText;

        private string buttonTextKey;

        public void Init(string newButtonTextKey)
        {
            this.buttonTextKey = newButtonTextKey;

            RefreshText();
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        protected override void RefreshText()
        {
            // Without a key, whatever text the label already had stays.
            if (string.IsNullOrEmpty(this.buttonTextKey) == false)
            {
                this.buttonText.text = Localizer.Get(this.buttonTextKey);
            }
        }
    }
}
