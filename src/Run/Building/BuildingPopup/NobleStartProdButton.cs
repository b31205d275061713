/*
 * Controls the start-production button of a noble building and acts as that button's tooltip
 * client, explaining why production cannot start. Refresh makes the button interactable only when
 * a building is linked, is not already producing, and CanStartProduction succeeds. It then raises
 * OnRefreshTooltip so the tooltip re-reads its lines. The tooltip is shown exactly when the button
 * would be blocked on a linked building. ChangeBuilding only stores the building, so Refresh must
 * be called afterwards to update the button.
 */
namespace Kingdom.Run.Building.BuildingPopup {
    using Application.Generic.Tooltip.GenericTooltipSystem;
    using Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
    using Framework.UI;
    using TPLib.Localization;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TPLib.UI.Tooltips;
    using UnityEngine;
    using IconString = Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.IconString;

    public class NobleStartProdButton : MonoBehaviour, ITooltipMinimalisticClient {
        [SerializeField] BetterButton startProductionButton;
        [SerializeField] TPGenericTooltipDisplayer tooltipDisplayer;

        public NobleBuilding LinkedBuilding { get; private set; }

        /// <summary>
        /// Initialised to an empty lambda so Refresh can invoke it without a null check.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };

        /// <summary>
        /// Reused across calls and cleared each time; callers receive a separate array from
        /// ToArray.
        /// </summary>
        List<IconString> iconStrings = new List<IconString>();

        // Public
        public void ChangeBuilding(NobleBuilding newBuilding) {
            if (LinkedBuilding == newBuilding) {
                return;
            }

            LinkedBuilding = newBuilding;
        }

        public void Refresh() {
            startProductionButton.Interactable = LinkedBuilding != null && !LinkedBuilding.IsProducing && LinkedBuilding.CanStartProduction(out string _);
            OnRefreshTooltip();
        }

        // Private Methods
        void Start() {
            // Registers this component as the displayer's client; the call is skipped when no
            // displayer is assigned.
            tooltipDisplayer?.SetTooltipClient(this);
        }

        public bool CanDisplayTooltip() {
            return LinkedBuilding != null && (LinkedBuilding.IsProducing || !LinkedBuilding.CanStartProduction(out string _));
        }

        public IconString[] GetTooltipLines() {
            if (LinkedBuilding == null) {
                return null;
            }

            iconStrings.Clear();

            // A producing building shows only the producing line; none of the missing-requirement
            // reasons are listed.
            if (LinkedBuilding.IsProducing) {
                iconStrings.Add(new IconString(Localizer.Get("BuildingNoblePopup_Tooltip_StartProdProducing"), null));
            } else {
                // Missing workers and missing attendees are exclusive, so attendees are reported
                // only once all workers are present. Attendees count as missing only when both the
                // current and the potential attendee checks fail.
                if (!LinkedBuilding.HasAllWorkers()) {
                    // The message is formatted with the total number of building slots, not the
                    // number still missing.
                    iconStrings.Add(new IconString(Localizer.Format("BuildingNoblePopup_Tooltip_StartProdMissingWorkers", LinkedBuilding.BuildingSlots.Length), null));
                } else if (!LinkedBuilding.HasEnoughAttendees() && !LinkedBuilding.HasEnoughPotentialAttendees()) {
                    iconStrings.Add(new IconString(Localizer.Get("BuildingNoblePopup_Tooltip_StartProdMissingAttendees"), null));
                }

                // The missing-resources line can appear alongside a worker or attendee line and is
                // checked against the used worker slot.
                if (LinkedBuilding.BuildingEffects.HasConditions && !LinkedBuilding.BuildingEffects.ProductionsEffects.ProductionConditions.CanProduce(LinkedBuilding.UsedWorkerSlot)) {
                    iconStrings.Add(new IconString(Localizer.Get("BuildingNoblePopup_Tooltip_StartProdMissingResources"), null));
                }
            }

            // Returns null instead of an empty array when no reason applies.
            return iconStrings.Count > 0 ? iconStrings.ToArray() : null;
        }
    }
}
