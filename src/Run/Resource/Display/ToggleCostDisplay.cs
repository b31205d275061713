/*
 * Cost display whose toggle is interactable only while its resource cost is present and payable,
 * updated on every refresh that is allowed to run.
 */
using Kingdom.Application.Generic.ExtendedToggle;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Resource.Display
{
    public class ToggleCostDisplay : ResourceCostDisplay
    {
        [SerializeField] Toggle costToggle;
        [SerializeField] ExtendedToggle costExtendedToggle;

        protected ExtendedToggle CostExtendedToggle => costExtendedToggle;
        protected Toggle CostToggle => costToggle;
        /// <summary>
        /// Without a cost the toggle is never interactable.
        /// </summary>
        protected virtual bool IsInteractable => ResourceCost != null && ResourceCost.IsPayable();

        public override void Refresh()
        {
            // An empty cost skips the whole refresh, including the toggle state.
            if (IsNullOrEmpty())
            {
                return;
            }

            base.Refresh();

            // The interactable state is left as it is while the display cannot refresh.
            if (CanRefresh == false)
            {
                return;
            }

            RefreshInteractable();
        }

        public virtual void RefreshInteractable()
        {
            costToggle.interactable = IsInteractable;
        }
    }
}
