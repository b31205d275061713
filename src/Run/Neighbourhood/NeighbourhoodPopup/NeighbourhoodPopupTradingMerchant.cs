/*
 * Drives the merchant panel of the trading popup. It toggles between present and absent visuals
 * according to whether trading is available, stops the listed sounds when the merchant is absent,
 * and shows a random localised bark line. While the panel is shown, it changes the bark whenever
 * the merchant leaves.
 */
namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
    using System;
	using Kingdom.Run.Tutorial;
    using UnityEngine;
    using TPLib.Localization;
    using Kingdom.Application.Generic.Sound;
    using TPLib;
    using TMPro;
    using FMODUnity;
    using Sirenix.Utilities;
    using Sirenix.OdinInspector;

    public class NeighbourhoodPopupTradingMerchant : MonoBehaviour
    {
        [SerializeField] private GameObject goActive = null;
        [SerializeField] private GameObject goInactive = null;
        [SerializeField] private GameObject[] hidingAnimation = null;
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private StudioEventEmitter[] emitterToStopWhenInactive = null;

        /// <summary>
        /// The last bark shown, kept so the next pick differs from it; -1 before any bark.
        /// </summary>
        int newBarkIndex = -1, oldBarkIndex = -1;

        public static class Constants
        {
            /// <summary>
            /// Prefix to which the bark number is appended to form a localisation key.
            /// </summary>
            public const string MerchantBark = "NeighbourhoodPopup_Trading_Bark_";
        }

        public void Show()
        {
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.OnMerchantLeaving += ChangeText;
        }

        public void Hide()
        {
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.OnMerchantLeaving -= ChangeText;
        }

        public void Refresh()
        {
            // The hiding animation objects are switched on only when the absent visual is not yet
            // active and trading is unavailable, that is, on the switch from present to absent or
            // on a first refresh while unavailable.
            if (!goInactive.activeSelf && !TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.IsTradingAvailable)
            {
                foreach (GameObject go in this.hidingAnimation)
                {
                    go.SetActive(true);
                }
            }

            this.goActive.SetActive(TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.IsTradingAvailable);
            this.goInactive.SetActive(!TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.IsTradingAvailable);

            if (!TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.IsTradingAvailable && !this.emitterToStopWhenInactive.IsNullOrEmpty())
            {
                emitterToStopWhenInactive.ForEach(emitter =>
                {
                    TPSingleton<SoundManager>.Instance.UISFXPlayer.StopUISFX(emitter);
                });
            }
        }

        public void HideText()
        {
            this.titleText.text = string.Empty;
        }

        /// <summary>
        /// Keys are numbered from 1 to MerchantMonologueCount. With a count of 1 the only index is
        /// reused, even though it equals the previous one.
        /// </summary>
        public void ChangeText()
        {
            do
            {
                // Random.Range excludes its maximum, so a count of 3 gives 1 to 3; after showing
                // 2, rolls repeat until 1 or 3 comes up.
                newBarkIndex = UnityEngine.Random.Range(0, TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingSettings.MerchantMonologueCount) + 1;
            } while (newBarkIndex == oldBarkIndex && TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingSettings.MerchantMonologueCount > 1);

            this.titleText.text = Localizer.Get(Constants.MerchantBark + string.Empty + newBarkIndex);

            oldBarkIndex = newBarkIndex;
        }

        /// <summary>
        /// Unsubscribes in case Hide was never called.
        /// </summary>
        public void OnDestroy()
        {
            if (TPSingleton<NeighbourhoodManager>.Exist())
            {
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.OnMerchantLeaving -= ChangeText;
            }
        }
    }
}
