/*
 * Working slot for the castle's consort, locked until the castle has a sovereign, that acts as its
 * own tooltip client. Refresh uses alpha to switch between a missing-consort title and the
 * portrait-and-name group. The tooltip shows only once the slot is unlocked. Its title is built
 * from the slotted villager, or from a male placeholder actor when the slot is empty.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Town;
using System;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
    public class CastlePopupConsortSlot : CastlePopupWorkingSlot, TPLib.UI.Tooltips.TooltipClassInterface.ITooltipTitleClient, TPLib.UI.Tooltips.TooltipClassInterface.ITooltipClient, ITooltipDescriptionClient
    {
        [SerializeField] private CanvasGroup missingConsortTitleCanvasGroup;
        [SerializeField] private CanvasGroup portraitNameCanvasGroup;

        [SerializeField] private TPLib.UI.Tooltips.TPGenericTooltipDisplayer genericTooltipDisplayer;

        /// <summary>
        /// The lock and unlock groups are exact opposites, both decided by whether the castle
        /// currently has a sovereign.
        /// </summary>
        protected override bool CanDisplayLockGroup => !TownManager.Instance.BuildingOwner.Castle.HasSovereign();
        protected override bool CanDisplayUnlockGroup => TownManager.Instance.BuildingOwner.Castle.HasSovereign();

        public override void Refresh()
        {
            base.Refresh();
            // Alpha is switched rather than active state, so both groups stay in the hierarchy and
            // exactly one of them is visible.
            if (VillagerSlot.Villager == null)
            {
                missingConsortTitleCanvasGroup.alpha = 1;
                portraitNameCanvasGroup.alpha = 0;
            }
            else
            {
                missingConsortTitleCanvasGroup.alpha = 0;
                portraitNameCanvasGroup.alpha = 1;
            }
        }

        private void Start()
        {
            // Registers the slot as its own tooltip client once at Start, so every tooltip query
            // lands in the methods below.
            genericTooltipDisplayer.SetTooltipClient(this, true);
        }

        public event Action OnRefreshTooltip = () => { };

        public bool CanDisplayTooltip() => CanDisplayUnlockGroup;

        public StringCanDisplayTrait GetDescriptionTooltipText()
            => Localizer.Get("CastlePopupSlot_ConsortTooltip_Description");

        /// <summary>
        /// With no villager, a male EmptyTextActor is passed so the format call still receives an
        /// actor for the title.
        /// </summary>
        public string GetTitleTooltipText()
            => TPSingleton<Application.Localisation.TextFormattingManager>.Instance.Format(Localizer.Get("CastlePopupSlot_RoyalTitle_Consort"), (Application.Localisation.TextFormatting.ITextActor)VillagerSlot.Villager ?? new Application.Localisation.TextFormatting.EmptyTextActor(Application.Localisation.TextFormatting.TextGender.Male));
    }
}
