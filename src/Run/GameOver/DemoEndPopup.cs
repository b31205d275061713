/*
 * Victory popup for the demo that adds buttons opening external pages and picks its description
 * from the demo state. Each click handler opens a URL read from BetaTestSettings.
 * RefreshDescriptionText replaces the base text only while a DemoManager exists and the demo is
 * enabled.
 */
using Framework.Steam;
using Kingdom.Application.Demo;
using Kingdom.Run.Timing;
using TMPro;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.GameOver
{
    public class DemoEndPopup : VictoryPopup
    {
        public void OnAddToWishlistButtonClick()
        {
            // When a SteamManager singleton exists, the store page opens in the Steam overlay;
            // otherwise it opens through Unity's system URL handler.
            if (TPSingleton<SteamManager>.Exist())
            {
                SteamUtils.OpenUrlUsingSteamOverlay(BetaTestSettings.SteamPageUrl);
            }
            else
            {
                UnityEngine.Application.OpenURL(BetaTestSettings.SteamPageUrl);
            }
        }

        public void OnDiscordButtonClick()
        {
            UnityEngine.Application.OpenURL(BetaTestSettings.DiscordUrl);
        }

        public void OnInstagramButtonClick()
        {
            UnityEngine.Application.OpenURL(BetaTestSettings.InstagramUrl);
        }

        public void OnTwitterButtonClick()
        {
            UnityEngine.Application.OpenURL(BetaTestSettings.TwitterUrl);
        }

        protected override void RefreshDescriptionText()
        {
            // With no DemoManager, or with the demo disabled, the label keeps whatever text it
            // had, because the base implementation is not called.
            if (TPSingleton<DemoManager>.Exist() && TPSingleton<DemoManager>.Instance.DemoEnabled)
            {
                if (TPSingleton<DemoManager>.Instance.HasDemoEndDateBeenPicked)
                {
                    DescriptionLabel.text = TPLib.Localization.Localizer.Get("DemoEndPopup_DemoEndTitle");
                }
                else
                {
                    // The duration in game years is formatted into the localized
                    // "VictoryPopup_TimeTitle" text.
                    DescriptionLabel.text = TPLib.Localization.Localizer.Format("VictoryPopup_TimeTitle", TPSingleton<TimeManager>.Instance.GameYearsDuration);
                }
            }
        }
    }
}
