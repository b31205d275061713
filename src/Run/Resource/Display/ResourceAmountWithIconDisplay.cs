/*
 * Shows a signed resource amount next to the icon of its resource.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Kingdom.Run.Resource.Display.ResourceDisplays;

namespace Kingdom.Run.Resource.Display
{
    public class ResourceAmountWithIconDisplay : ResourceAmountDisplay
    {
        #region Display
        [SerializeField]
        private ResourceIconDisplay iconDisplay;
        #endregion

        #region Refresh
        public override void Refresh()
        {
            if (ResourceAmount == null || ResourceAmount.Resource == null)
                return;

            // Costs are shown as negative numbers. A ResourceCost of 5 displays as -5, a plain
            // amount of 5 displays as +5, and zero displays as 0 with no sign.
            int displayedValue = ResourceAmount is ResourceCost resourceCost ? -resourceCost.Amount : ResourceAmount.Amount;

            AmountText.text = $"{(displayedValue > 0 ? "+" : string.Empty)}{displayedValue}";

            iconDisplay.ChangeLinkedResource(ResourceAmount.Resource);
        }
        #endregion
    }
}
