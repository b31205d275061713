/*
 * Shows the signed total production of a resource with a style name. It refreshes on production
 * changes, value changes, assignment and resource switches, and every one of these goes through
 * RefreshOnProductionChanged. For resources with stock, the style follows the resource's
 * production status; for the others it follows the sign of the total.
 */
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Resource.Display.ResourceDisplays
{
    public class ResourceTotalProductionDisplay : ResourceDisplay, IResourceProductionChangedListener, ILinkedResourceAssignListener
    {
        [SerializeField]
        private Misc.ColoredTextMeshProUGUI valueLabel;

        #region Refresh Methods
        public void RefreshOnProductionChanged()
        {
            if (!CheckCanRefreshOrDirty())
            {
                return;
            }

            // The total is read only when the resource is marked as produced or has some
            // production. Otherwise 0 is shown.
            int productsValue = LinkedResource.IsProduced || LinkedResource.ResourceProduction.HasProduction()? LinkedResource.ResourceProduction.GetTotalProduction() : 0;
            bool isPositive = productsValue > 0;
            // Resources with stock use the name of their production status as the style. Others
            // get Positive only above zero, so "0" is styled Negative.
            string productionStatus = LinkedResource.HasStock ? LinkedResource.GetProductionStatus().ToString() : (isPositive ? "Positive" : "Negative");
            this.valueLabel.UpdateAll((isPositive? "+" : string.Empty) + productsValue, productionStatus);
            LogRefresh();
        }

        /// <summary>
        /// The value is ignored. The parameter only lets the method subscribe to OnValueChanged.
        /// </summary>
        public void RefreshOnValueChanged(int value = 0)
        {
            this.RefreshOnProductionChanged();
        }

        public void RefreshOnAssign()
        {
            this.RefreshOnProductionChanged();
        }
        #endregion

        #region Switch Methods

        protected override bool TrySwitchLinkedResource(Resource newResource)
        {
            bool isSwitched = base.TrySwitchLinkedResource(newResource);
            // Refreshes at once after a switch whenever a resource is linked, even if the switch
            // itself returned false.
            if (this.LinkedResource != null)
            {
                this.RefreshOnAssign();
            }
            return isSwitched;
        }

        protected override void TriggerEventsOnRefresh()
        {
            base.TriggerEventsOnRefresh();
            if (!CanRefresh)
            {
                return;
            }
            RefreshOnProductionChanged();
        }

        protected override void RegisterEvents(Resource newResource)
        {
            base.RegisterEvents(newResource);
            newResource.OnProductionChanged += RefreshOnProductionChanged;
            newResource.OnValueChanged += RefreshOnValueChanged;
        }

        protected override void UnregisterEvents()
        {
            if (LinkedResource == null)
            {
                return;
            }
            LinkedResource.OnProductionChanged -= RefreshOnProductionChanged;
            LinkedResource.OnValueChanged -= RefreshOnValueChanged;
        }
        #endregion
    }
}
