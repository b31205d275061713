/*
 * Supplies a fixed tooltip for unlocking an illicit worker slot: localized title and description,
 * always displayable, registered with the displayer at Start. OnRefreshTooltip starts as an empty
 * lambda so raising it is never a null call; nothing here raises it.
 */
namespace Kingdom.Run.Building.BuildingPopup {
    using Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
    using TPLib.Localization;
    using System;
    using TPLib.UI.Tooltips;
    using UnityEngine;
    using ScaledSprite = Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.ScaledSprite;
    using StringCanDisplayTrait = Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.StringCanDisplayTrait;

    public class UnlockIllictWorkerSlotTooltipClient : MonoBehaviour, ITooltipDescriptionClient {
        [SerializeField] TPGenericTooltipDisplayer genericTooltipDisplayer;

        public event Action OnRefreshTooltip = () => { };

        // Public
        public bool CanDisplayTooltip(){
            return true;
        }

        public StringCanDisplayTrait GetDescriptionTooltipText(){
            return Localizer.Get("IllicitWorkerSlot_UnlockTooltip_Description");
        }
        public string GetTitleTooltipText(){
            return Localizer.Get("IllicitWorkerSlot_UnlockTooltip_Title");
        }

        // Private
        void Start() {
            // The null-conditional skips registration when no displayer is assigned in the
            // inspector.
            genericTooltipDisplayer?.SetTooltipClient(this);
        }
    }
}
