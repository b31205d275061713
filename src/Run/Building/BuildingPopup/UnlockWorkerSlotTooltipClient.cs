/*
 * Supplies the tooltip for unlocking a regular worker slot, registered with its displayer at
 * Start. Title and description are fixed localized strings and the tooltip is always displayable.
 * The emphasis line reports the builder's assigned tickets from the town manager singleton.
 */
namespace Kingdom.Run.Building.BuildingPopup {
    using Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
    using TPLib.Localization;
    using System;
    using TPLib;
    using TPLib.UI.Tooltips;
    using UnityEngine;
    using ScaledSprite = Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.ScaledSprite;
    using StringCanDisplayTrait = Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.StringCanDisplayTrait;

    public class UnlockWorkerSlotTooltipClient : MonoBehaviour, ITooltipDescriptionClient, ITooltipEmphasisClient {
        [SerializeField] TPGenericTooltipDisplayer genericTooltipDisplayer;

        public event Action OnRefreshTooltip = () => { };

        // Public
        public bool CanDisplayTooltip(){
            return true;
        }

        public StringCanDisplayTrait GetDescriptionTooltipText(){
            return Localizer.Get("WorkerSlot_CostTooltip_Description");
        }
        public string GetTitleTooltipText(){
            return Localizer.Get("WorkerSlot_CostTooltip_Title");
        }

        public string GetEmphasisTooltipText() {
            // With zero assigned tickets no emphasis text is returned. For example, 3 tickets
            // format the emphasis string with 3.
            if(TPSingleton<Run.Town.TownManager>.Instance.BuildingOwner.Builder.AssignedTickets > 0) {
                return Localizer.Format("WorkerSlotLock_Tickets_TooltipEmpahasis", TPSingleton<Run.Town.TownManager>.Instance.BuildingOwner.Builder.AssignedTickets);
            }

            return null;
        }

        public ScaledSprite GetEmphasisTooltipIcon() {
            // The Ticket sprite at scale 1 is returned even when there is no emphasis text.
            return new ScaledSprite(TPSingleton<TPLib.UI.Tooltips.TooltipManager>.Instance.GetSprite("Ticket"), 1);
        }

        // Private
        void Start() {
            genericTooltipDisplayer?.SetTooltipClient(this);
        }
    }
}
