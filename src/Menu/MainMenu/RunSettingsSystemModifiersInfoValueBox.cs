/*
 * Shows one modifier value with an optional localized subtitle. ChangeTexts stores the key and the
 * text and redraws at once. The stored values let a later RefreshText redraw without new data.
 */
using TMPro;
using TPLib;
using TPLib.Localization;
using Kingdom.Application.Localisation;

namespace Kingdom.Menu.MainMenu
{
    public class RunSettingsSystemModifiersInfoValueBox : DynamicLocalizedMonoBehaviour
    {
        [UnityEngine.SerializeField] private TextMeshProUGUI subtitleText;
        [UnityEngine.SerializeField] private TextMeshProUGUI valueText;

        private bool hasSubtitle;
        private string subtitleTextKey;
        private string modifierValueText;


        public void ChangeTexts(string newSubtitleTextKey, string newValue)
        {
            subtitleTextKey = newSubtitleTextKey;
            // A null or empty key counts as no subtitle; RefreshText then hides the subtitle label
            // instead of looking up the key.
            hasSubtitle = !string.IsNullOrEmpty(subtitleTextKey);
            modifierValueText = newValue;

            Refresh();
        }
        public void Show()
        {
            gameObject.SetActive(true);
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }
        // -----------------------------
        protected void Refresh()
        {
            RefreshText();
        }
        protected override void RefreshText()
        {
            subtitleText.gameObject.SetActive(hasSubtitle);
            if (hasSubtitle)
            {
                subtitleText.text = Localizer.Get(subtitleTextKey);
            }
            // The value is shown exactly as given, without localization.
            valueText.text = modifierValueText;
        }

    }
}
