/*
 * Shows a warning on a heir slot when its heritable title has a default heir but no designated
 * heir. ChangeVillagerSlot moves the designated-heir and default-heir subscriptions from the old
 * slot's title to the new one, then re-evaluates the warning. Either event later triggers the same
 * re-evaluation. The tooltip names the default heir.
 */
namespace Kingdom.Run.Building.Castle.CastlePopup
{
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
    using Kingdom.Application.Localisation;
    using Kingdom.Application.Localisation.TextFormatting;
    using Kingdom.Run.Building.Castle;
    using Kingdom.Run.Villager;
    using Kingdom.Run.Villager.Slot;
    using TPLib;
    using TPLib.Localization;

    public class CastlePopupHeirSlotWarningDisplay : CastlePopupSlotWarningDisplay
    {
        public HeirSlot CurrentHeirSlot => this.VillagerSlot as HeirSlot;
        
        /// <summary>
        /// Each link in the chain is checked, so a non-heir slot or a slot without a title never
        /// shows the warning.
        /// </summary>
        public override bool MustDisplayWarning => this.CurrentHeirSlot != null && this.CurrentHeirSlot.LinkedHeritableTitle != null && this.CurrentHeirSlot.LinkedHeritableTitle.DefaultHeir != null && this.CurrentHeirSlot.LinkedHeritableTitle.DesignatedHeir == null;

        public override void ChangeVillagerSlot(VillagerSlot newVillagerSlot)
        {
            if (this.CurrentHeirSlot != null)
            {
                this.CurrentHeirSlot.LinkedHeritableTitle.OnDesignatedHeirChanged -= this.CheckDesignatedHeirChanged;
                this.CurrentHeirSlot.LinkedHeritableTitle.OnDefaultHeirChanged -= this.ChangeWarningDisplay;
            }

            HeirSlot heirSlot = newVillagerSlot as HeirSlot;
            if (heirSlot != null)
            {
                heirSlot.LinkedHeritableTitle.OnDesignatedHeirChanged += this.CheckDesignatedHeirChanged;
                heirSlot.LinkedHeritableTitle.OnDefaultHeirChanged += this.ChangeWarningDisplay;
            }

            // The slot is stored before ChangeWarningDisplay runs, so MustDisplayWarning, which
            // reads VillagerSlot, reflects the new slot.
            this.VillagerSlot = newVillagerSlot;
            this.ChangeWarningDisplay();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (this.CurrentHeirSlot != null && this.CurrentHeirSlot.LinkedHeritableTitle != null)
            {
                this.CurrentHeirSlot.LinkedHeritableTitle.OnDesignatedHeirChanged -= this.CheckDesignatedHeirChanged;
                this.CurrentHeirSlot.LinkedHeritableTitle.OnDefaultHeirChanged -= this.ChangeWarningDisplay;
            }
        }

        /// <summary>
        /// Adapts the villager-carrying event to the parameterless ChangeWarningDisplay; the new
        /// heir itself is not used.
        /// </summary>
        private void CheckDesignatedHeirChanged(Villager newHeir)
        {
            this.ChangeWarningDisplay();
        }

        #region TextTooltipClient

        public override StringCanDisplayTrait GetDescriptionTooltipText()
        {
            // Localizer.Format inserts the default heir's full name, and the result is then
            // formatted with the default heir as text actor. DefaultHeir must be set, as
            // MustDisplayWarning requires for the warning to show.
            return TPSingleton<TextFormattingManager>.Instance.Format(Localizer.Format("CastlePopupSlot_MissingDesignatedHeirTooltip_Description", this.CurrentHeirSlot.LinkedHeritableTitle.DefaultHeir.Identity.FullName), this.CurrentHeirSlot.LinkedHeritableTitle.DefaultHeir);
        }

        public override string GetTitleTooltipText()
        {
            return Localizer.Get("CastlePopupSlot_MissingDesignatedHeirTooltip_Title");
        }

        #endregion
    }
}
