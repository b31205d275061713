/*
 * Base for showing a single ResourceCost as colored text that updates when the town's stock of
 * that resource, or the builder's assigned tickets, change. ChangeCost moves the event
 * subscriptions from the old cost to the new one and looks up a parent IFocusable once. Refresh
 * writes the text only while that container is focused, or when there is no container; otherwise
 * it marks the display dirty. A later focus change then runs the deferred refresh and clears the
 * flag. Subclasses override the text, the color and the refresh steps.
 */
using UnityEngine;
using TMPro;

using TPLib;
using Framework.Display;
using Kingdom.Run.Resource.Display.ResourceDisplays;
using Kingdom.Run.Town;

namespace Kingdom.Run.Resource.Display
{
    public abstract class ResourceCostDisplay : MonoBehaviour, ICanBeDirty
    {
        #region Cost
        public ResourceCost ResourceCost { get; private set; }
        #endregion

        #region Previous value
        /// <summary>
        /// Starts at -1, so the first change notification with any other value refreshes; a repeat
        /// of the same value is ignored.
        /// </summary>
        private int resourcePreviousValue = -1;
        #endregion

        #region Verif can refresh
        /// <summary>
        /// A display with no focusable parent can always refresh; one inside a container refreshes
        /// only while that container is focused.
        /// </summary>
        public virtual bool CanRefresh => FocusableContainer == null || FocusableContainer.IsFocused;

        /// <summary>
        /// Starts true, so the first focus gain triggers a refresh even if no refresh was ever
        /// blocked.
        /// </summary>
        public bool IsDirty { get; set; } = true;

        protected IFocusable FocusableContainer { get; set; }
        #endregion

        #region Cost text
        [SerializeField]
        private TextMeshProUGUI costText;

        [SerializeField]
        private DataColor canNotPayColor;

        [SerializeField]
        private DataColor builderCanPayColor;

        protected DataColor BuilderCanPayColor => builderCanPayColor;

        protected DataColor CanNotPayColor => canNotPayColor;

        protected TextMeshProUGUI CostText => costText;

        protected virtual string ResourceCostString => ResourceCost == null ? string.Empty : $"{TextColorString}{ResourceCost.Amount}";
        #endregion

        #region Text color string
        /// <summary>
        /// Returns an opening TextMeshPro color tag. It uses the can-not-pay color when the cost is
        /// unpayable, and the builder color when the cost is payable, can be discounted and the
        /// builder has at least one assigned ticket. In every other case it returns an empty
        /// string.
        /// </summary>
        protected virtual string TextColorString
        {
            get
            {
                if (IsNullOrEmpty())
                    return string.Empty;

                if (canNotPayColor != null && !ResourceCost.IsPayable())
                    return $"<color=#{ColorUtility.ToHtmlStringRGBA(CanNotPayColor._Color)}>";

                if(builderCanPayColor != null && ResourceCost.IsPayable())
                {
                    if(ResourceCost is ResourceCost resourceCost && resourceCost.CanBeDiscounted)
                    {
                        //Checks for assigned tickets
                        if (TownManager.Instance.BuildingOwner.Builder.AssignedTickets > 0)
                        {
                            return $"<color=#{ColorUtility.ToHtmlStringRGBA(BuilderCanPayColor._Color)}>";
                        }
                    }
                }

                return string.Empty;
            }
        }
        #endregion

        #region Change cost
        /// <summary>
        /// Passing the cost that is already bound returns early, so handlers are never added twice.
        /// The ticket handler is added only for discountable costs and removed under the same
        /// check, so CanBeDiscounted must not change while a cost is bound. When no TownManager
        /// exists, no handlers are touched, but the cost is still stored.
        /// </summary>
        public virtual void ChangeCost(ResourceCost newCost)
        {
            if (newCost == ResourceCost)
                return;

            // Done before binding, so focus changes reach this display even if it never refreshes
            // directly.
            TryGetFocusableContainer();

            if (TownManager.Exist())
            {
                if (ResourceCost != null)
                {
                    TownManager.Instance.ResourcesOwner.GetResourceById(ResourceCost.Resource.Id).OnValueChanged -= CheckResourceChanged;

                    if (ResourceCost.CanBeDiscounted)
                    {
                        TownManager.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged -= Refresh;
                    }
                }

                if (newCost != null)
                {
                    TownManager.Instance.ResourcesOwner.GetResourceById(newCost.Resource.Id).OnValueChanged += CheckResourceChanged;

                    if (newCost.CanBeDiscounted)
                    {
                        TownManager.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged += Refresh;
                    }
                }
            }

            ResourceCost = newCost;
        }
        #endregion

        #region Refresh
        /// <summary>
        /// Nothing is written for a null cost or a cost without a resource, so the text keeps its
        /// previous content. A blocked refresh only marks the display dirty.
        /// </summary>
        public virtual void Refresh()
        {
            if (IsNullOrEmpty())
                return;

            if(!CheckCanRefreshOrDirty())
            {
                return;
            }

            LogRefresh();

            //Cost
            costText.text = ResourceCostString;
        }

        /// <summary>
        /// Subclasses also call this before their own refresh work, so the dirty flag is set
        /// whichever path was blocked.
        /// </summary>
        public bool CheckCanRefreshOrDirty()
        {
            if (!CanRefresh)
            {
                IsDirty = true;

                return false;
            }

            return true;
        }

        protected virtual bool IsNullOrEmpty()
        {
            return ResourceCost?.Resource == null;
        }
        #endregion

        #region Check resource changed
        /// <summary>
        /// While resource displays are disabled globally, the stored previous value is not updated
        /// either, so the same value arriving later still triggers a refresh.
        /// </summary>
        protected virtual void CheckResourceChanged(int resourceValue)
        {
            if (!ResourceDisplay.ResourceDisplayDisabled && resourcePreviousValue != resourceValue)
            {
                resourcePreviousValue = resourceValue;

                Refresh();
            }
        }
        #endregion

        #region Log
        protected void LogRefresh()
        {
        }
        #endregion

        /// <summary>
        /// The flag is cleared after Refresh, whatever Refresh did.
        /// </summary>
        protected virtual void TriggerRefreshWhenDirty()
        {
            Refresh();

            IsDirty = false;
        }

        /// <summary>
        /// Searches the parents until a container is found. A found container is kept and
        /// subscribed for the life of the display; a missing one is searched for again on the next
        /// cost change.
        /// </summary>
        private void TryGetFocusableContainer()
        {
            if (FocusableContainer != null)
                return;

            FocusableContainer = GetComponentInParent<IFocusable>();
            if (FocusableContainer != null)
            {
                FocusableContainer.OnFocusChanged += CheckOnFocusedChanged;
            }
        }

        /// <summary>
        /// ChangeCost(null) removes the resource and ticket handlers of the bound cost before the
        /// focus handler is dropped.
        /// </summary>
        private void OnDestroy()
        {
            ChangeCost(null);

            if (FocusableContainer != null)
            {
                FocusableContainer.OnFocusChanged -= CheckOnFocusedChanged;
            }
        }

        /// <summary>
        /// Runs the deferred refresh only when the container is now focused and a refresh was
        /// blocked earlier, or nothing has been refreshed since the display was created.
        /// </summary>
        private void CheckOnFocusedChanged()
        {
            if (!ResourceDisplay.ResourceDisplayDisabled && !IsNullOrEmpty())
            {
                if (CanRefresh && IsDirty)
                {
                    TriggerRefreshWhenDirty();
                }
            }
        }
    }
}
