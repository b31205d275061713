/*
 * Lets the player add or remove builder tickets one at a time on the town's builder, and shows how
 * many are assigned. Start subscribes RefreshAssignedValue to two events: the builder's
 * assigned-tickets event and the ticket resource's change event. It also hooks Hide to the closing
 * of the building and construction popups. OnDestroy removes the same handlers. The panel keeps no
 * ticket state of its own: every read and write goes through
 * TownManager.Instance.BuildingOwner.Builder.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using TPLib;
using TPLib.UI.Tooltips;

using Kingdom.Run.Town;
using Kingdom.Application.Localisation;

using Kingdom.Application.Generic;

namespace Kingdom.Run.Building.Display
{
	public class BuilderPanel : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI assignedTicketsValue;

        [SerializeField] private Canvas enabledCanvas;
        [SerializeField] private Canvas disabledCanvas;

        [SerializeField] private Button assignTicketsButton;
        [SerializeField] private Button unassignTicketsButton;

        [SerializeField] private TPGenericTooltipDisplayer tooltipDisplayer;

        /// <summary>
        /// Wired in Start to both popups' OnPopupStartClosing, so closing either popup clears the
        /// builder's assigned tickets; it changes nothing on this panel directly.
        /// </summary>
        public void Hide()
        {
            TownManager.Instance.BuildingOwner.Builder.ResetAssignedTickets();
        }
		
		public void OnAssignTicketClick()
		{
			TownManager.Instance.BuildingOwner.Builder.AssignTickets(1);
		}
		
		public void OnUnassignTicketClick()
		{
			TownManager.Instance.BuildingOwner.Builder.UnassignTickets(1);
		}

        private void OnDestroy()
        {
            // Teardown can happen after the TownManager is gone, so nothing is unsubscribed then;
            // the popup handlers are only removed when both singletons still exist.
            if (TownManager.Exist())
            {
                TownManager.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged -= RefreshAssignedValue;
                TownManager.Instance.BuildingOwner.Builder.TicketsResource.OnResourceChanged -= RefreshAssignedValue;

                if (UILinker.Exist())
                {
                    UILinker.Instance.BuildingPopup.OnPopupStartClosing -= Hide;
                    UILinker.Instance.ConstructionPopup.OnPopupStartClosing -= Hide;
                }
            }
        }

        private void RefreshAssignedValue()
        {
            // With zero or fewer tickets available, the disabled canvas is shown and the label
            // keeps whatever text it last had.
            bool canAssignBuild = TownManager.Instance.BuildingOwner.Builder.TicketsResource.CurrentValue > 0;

            if (canAssignBuild)
            {
                assignedTicketsValue.text = string.Format("{0}/{1}", TownManager.Instance.BuildingOwner.Builder.AssignedTickets, TownManager.Instance.BuildingOwner.Builder.MaxAssignableTickets);
            }

            enabledCanvas.enabled = canAssignBuild;
            disabledCanvas.enabled = !canAssignBuild;

            // Assigning is allowed only while the assigned count is below both the builder's cap
            // and the tickets available. For example, with a cap of 3, 2 tickets available and 2
            // assigned, the check is 2 < min(3, 2) = 2, which is false, so the button is disabled.
            assignTicketsButton.interactable = TownManager.Instance.BuildingOwner.Builder.AssignedTickets < (Mathf.Min(TownManager.Instance.BuildingOwner.Builder.MaxAssignableTickets, TownManager.Instance.BuildingOwner.Builder.TicketsResource.CurrentValue));
            unassignTicketsButton.interactable = TownManager.Instance.BuildingOwner.Builder.AssignedTickets > 0;
        }

        void Start()
		{
			TownManager.Instance.BuildingOwner.Builder.OnAssignedTicketsChanged += RefreshAssignedValue;
            TownManager.Instance.BuildingOwner.Builder.TicketsResource.OnResourceChanged += RefreshAssignedValue;

            UILinker.Instance.BuildingPopup.OnPopupStartClosing += Hide;
            UILinker.Instance.ConstructionPopup.OnPopupStartClosing += Hide;

            tooltipDisplayer.SetTooltipClient(TownManager.Instance.BuildingOwner.Builder, true);

            // Runs once so the panel shows current values before any event fires.
            RefreshAssignedValue();
		}
	}
}
