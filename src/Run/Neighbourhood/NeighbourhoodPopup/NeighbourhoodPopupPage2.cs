/*
 * Groups the trading page's panels, forwarding Show, Hide and Refresh to them and triggering a
 * sound parameter when the page is shown or hidden. Four of the panels are exposed as read-only
 * properties so other code can reach them through the page.
 */
using Kingdom.Application.Generic.Sound.Parameters;
using Kingdom.Run.Tutorial;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
    public class NeighbourhoodPopupPage2 : MonoBehaviour
    {
        [SerializeField] private NeighbourhoodPopupTradingCooldownBox cooldownBox;
        /// <summary>
        /// FormerlySerializedAs keeps references saved under the old name "tradingSlotsBox" linked
        /// to this field in existing scenes and prefabs.
        /// </summary>
        [SerializeField][FormerlySerializedAs("tradingSlotsBox")] private NeighbourhoodPopupTradingSpaceHolder tradingSpaceHolder;
        [SerializeField] private NeighbourhoodPopupTradingMerchant merchantPanel;
        [SerializeField] private NeighbourhoodPopupTradingResetCooldown resetCoolDownPanel;
        [SerializeField] private NeighbourhoodPopupTradingResourceBar resourcePanel;
        [SerializeField] private SoundChangeParameterData showSoundParameter;
        [SerializeField] private SoundChangeParameterData hideSoundParameter;

        public NeighbourhoodPopupTradingSpaceHolder TradingSpaceHolder => tradingSpaceHolder;
        public NeighbourhoodPopupTradingMerchant MerchantPanel => merchantPanel;
        public NeighbourhoodPopupTradingResetCooldown ResetCoolDownPanel => resetCoolDownPanel;
        public NeighbourhoodPopupTradingResourceBar ResourcePanel => resourcePanel;

        public void Hide()
        {
            cooldownBox.Hide();
            tradingSpaceHolder.Hide();
            resetCoolDownPanel.Hide();
            merchantPanel.Hide();
            resourcePanel.Hide();
            // The sound parameters are optional; when one is unassigned, the null-conditional
            // skips the trigger.
            hideSoundParameter?.Trigger();
        }

        public void Show()
        {
            cooldownBox.Show();
            tradingSpaceHolder.Show();
            resetCoolDownPanel.Show();
            merchantPanel.Show();
            resourcePanel.Show();
            showSoundParameter?.Trigger();
        }

        /// <summary>
        /// The reset-cooldown panel is shown and hidden with the page but is not refreshed here.
        /// </summary>
        public void Refresh()
        {
            cooldownBox.Refresh();
            tradingSpaceHolder.Refresh();
            merchantPanel.Refresh();
            resourcePanel.Refresh();
        }
    }
}
