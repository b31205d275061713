/*
 * Highlights a resource's value text when the builder's assigned ticket count equals the linked
 * resource's current value: it swaps the text's material and color and enables a feedback image,
 * and it restores the cached originals otherwise. Two events drive the check: the resource's own
 * change event, which defers while the display cannot refresh, and the builder's assigned-tickets
 * event, subscribed in Start and removed in OnDestroy. For example, 3 assigned tickets against a
 * value of 3 shows the highlight, while 2 against 3 restores the original look.
 */
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using Kingdom.Run.Town;
using TPLib;
using TPLib.UI;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Kingdom.Run.Resource.Display.ResourceDisplays
{
    public class BuilderTicketValueDisplay : ResourceValueDisplay, IResourceChangedListener
    {
        /// <summary>
        /// FormerlySerializedAs keeps values that were saved under the old field names, so renaming
        /// these fields does not lose inspector settings.
        /// </summary>
        [FormerlySerializedAs("stockMaxFontMaterial")] [SerializeField] private Material assignedMaxFontMaterial;
        [FormerlySerializedAs("stockMaxTextColor")] [SerializeField] private Color assignedMaxTextColor;
        [FormerlySerializedAs("stockMaxFeedback")] [SerializeField] private Image assignedMaxFeedback;

        /// <summary>
        /// These hold the text's own material and color, captured before any highlight, so the
        /// highlight can be undone.
        /// </summary>
        private Material initFontMaterial;
        private Color initTextColor;

        public void RefreshOnResourceChanged()
        {
            // If the display cannot refresh now, this marks it dirty so the check runs again when
            // its focusable parent regains focus.
            if (CheckCanRefreshOrDirty() == false)
            {
                return;
            }

            RefreshAssignedMaxFeedback();
        }
        
        protected override void Start()
        {
            // These are cached before base.Start, because linking the resource there can trigger a
            // refresh that reads these fields.
            initFontMaterial = ValueText.fontSharedMaterial;
            initTextColor = ValueText.color;
            
            base.Start();

            TownManager.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged += RefreshAssignedMaxFeedback;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The town manager may already be gone during teardown, so the builder is only touched
            // while it exists.
            if (TownManager.Instance != null)
            {
                TownManager.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged -= RefreshAssignedMaxFeedback;
            }
        }

        protected override void RegisterEvents(Kingdom.Run.Resource.Resource newResource)
        {
            base.RegisterEvents(newResource);
            newResource.OnResourceChanged += RefreshOnResourceChanged;
        }

        protected override void TriggerEventsOnRefresh()
        {
            base.TriggerEventsOnRefresh();
            // The base method returns nothing, so CanRefresh is checked again before running this
            // class's own refresh.
            if (CanRefresh == false)
            {
                return;
            }

            RefreshOnResourceChanged();
        }

        protected override void UnregisterEvents()
        {
            base.UnregisterEvents();
            if (LinkedResource == null)
            {
                return;
            }

            LinkedResource.OnResourceChanged -= RefreshOnResourceChanged;
        }

        private void RefreshAssignedMaxFeedback()
        {
            bool isAssignedMax = TownManager.Instance.BuildingOwner.Builder.AssignedTickets == LinkedResource.CurrentValue;
            assignedMaxFeedback.enabled = isAssignedMax;
            ValueText.fontSharedMaterial = isAssignedMax ? assignedMaxFontMaterial : initFontMaterial;
            ValueText.color = isAssignedMax ? assignedMaxTextColor : initTextColor;

            LogRefresh();
        }
    }
}
