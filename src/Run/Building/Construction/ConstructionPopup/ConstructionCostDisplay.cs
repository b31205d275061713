/*
 * Shows one construction cost with its resource icon, and picks the background sprite by whether
 * the cost can be paid now. It extends the base cost display and adds these steps only after the
 * base refresh has run.
 */
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Town;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.Construction.ConstructionPopup
{
    public class ConstructionCostDisplay : ResourceCostDisplay
    {
        [SerializeField] Kingdom.Run.Resource.Display.ResourceDisplays.ResourceIconDisplay iconDisplay;
        [SerializeField] Image bgImage;
        [SerializeField] Sprite payableSprite;
        [SerializeField] Sprite notPayableSprite;

        public override void Refresh()
        {
            // Stops before the base refresh when there is no cost to show.
            if (IsNullOrEmpty())
            {
                return;
            }

            base.Refresh();

            // Checked after base.Refresh so that the base display can decide whether the extra
            // visuals may update.
            if (!CanRefresh)
            {
                return;
            }

            iconDisplay.ChangeLinkedResource(ResourceCost.Resource);
            bgImage.sprite = ResourceCost.IsPayable() ? payableSprite : notPayableSprite;
        }
    }
}
