/*
 * A cost display that shows the resource's icon. When adaptOnPayabilityChanged is set, it also
 * swaps the icon material between payable and not payable as the town's stock changes. ChangeCost
 * adds a second stock handler for the material alongside the base text handler, and the
 * dirty-refresh path reapplies the material as well.
 */
using UnityEngine;

using TPLib;
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display.ResourceDisplays;
using Kingdom.Run.Town;

namespace Kingdom.Run.Resource.Display
{
    public class ResourceCostIconDisplay : ResourceCostDisplay
    {
        #region Icon
        [SerializeField]
        private UnityEngine.UI.Image resourceCostIcon;

        [SerializeField]
        private DataSpriteDictionary resourcIcons;
        #endregion

        #region Material
        [SerializeField]
        private bool adaptOnPayabilityChanged = false;

        [SerializeField]
        private Material notPayableMaterial;

        [SerializeField]
        private Material payableMaterial;
        #endregion

        #region Refresh
        /// <summary>
        /// Hides the icon for an empty cost instead of leaving the previous sprite visible. The
        /// sprite is looked up by resource id.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            if (!CanRefresh)
                return;

            //Icon visibility
            resourceCostIcon.enabled = !IsNullOrEmpty();

            if (IsNullOrEmpty())
                return;

            resourceCostIcon.sprite = resourcIcons.GetSpriteById(ResourceCost.Resource.Id);
        }

        /// <summary>
        /// The value argument is not read. Payability comes from the bound cost, so callers can
        /// pass any number; a blocked call only marks the display dirty.
        /// </summary>
        public void RefreshOnValueChanged(int value)
        {
            if (!adaptOnPayabilityChanged || resourceCostIcon == null || IsNullOrEmpty())
                return;

            if (!CheckCanRefreshOrDirty())
            {
                return;
            }

            resourceCostIcon.material = ResourceCost.IsPayable() ? payableMaterial : notPayableMaterial;
        }

        /// <summary>
        /// previousCost is saved before the base call replaces ResourceCost, so the material
        /// handler can be moved off the old resource.
        /// </summary>
        public override void ChangeCost(ResourceCost newCost)
        {
            ResourceCost previousCost = ResourceCost;

            base.ChangeCost(newCost);

            // The handler on the previous cost is removed even when the new cost is empty.
            if (!adaptOnPayabilityChanged || resourceCostIcon == null || !TownManager.Exist())
                return;

            if (previousCost != null)
            {
                TownManager.Instance.ResourcesOwner.GetResourceById(previousCost.Resource.Id).OnValueChanged -= RefreshOnValueChanged;
            }

            if (!IsNullOrEmpty())
            {
                TownManager.Instance.ResourcesOwner.GetResourceById(newCost.Resource.Id).OnValueChanged += RefreshOnValueChanged;

                // Applies the material right away instead of waiting for the first stock change.
                RefreshOnValueChanged(0);
            }
        }
        #endregion
        protected override void TriggerRefreshWhenDirty()
        {
            base.TriggerRefreshWhenDirty();

            if (IsNullOrEmpty())
                return;

            RefreshOnValueChanged(ResourceCost.Amount);
        }
    }
}
