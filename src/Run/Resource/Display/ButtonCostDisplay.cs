/*
 * A cost display bound to a button whose interactable state follows whether the cost can be paid.
 * Start caches the button as a BetterButton when it is one. RefreshInteractable then writes to
 * that wrapper, or to the plain Unity button when there is no wrapper.
 */
using UnityEngine;
using UnityEngine.UI;

using Framework.UI;

namespace Kingdom.Run.Resource.Display
{
    public class ButtonCostDisplay : ResourceCostDisplay
    {
        #region Button
        protected BetterButton BetterCostButton { get; set; }

        [SerializeField]
        private Button costButton;
        protected Button CostButton => costButton;

        protected virtual bool IsInteractable => ResourceCost != null && ResourceCost.IsPayable();
        #endregion

        #region Refresh
        public override void Refresh()
        {
            if (IsNullOrEmpty())
                return;

            base.Refresh();

            // Checked again after the base refresh, because an unfocused container only marks the
            // display dirty; the button state then waits for the refresh that runs on the next
            // focus change.
            if (!CanRefresh)
                return;

            RefreshInteractable();
        }

        public virtual void RefreshInteractable()
        {
            if (BetterCostButton != null)
            {
                BetterCostButton.Interactable = IsInteractable;
            }
            else
            {
                costButton.interactable = IsInteractable;
            }
        }
        #endregion

        #region Unity methods
        protected virtual void Start()
        {
            BetterCostButton = CostButton as BetterButton;
        }
        #endregion
    }
}
