/*
 * Shows a warning and a tooltip on a castle when any of three things is missing: a regent it
 * needs, a sovereign, or a designated heir while a default heir exists. It subscribes to the
 * castle's family, sovereign, regent slot and heritable title events. Each handler leads to
 * TriggerRefresh, which notifies tooltip listeners and re-evaluates the warning. GetTooltipLines
 * turns each missing item into one localized line, and the tooltip can be displayed only while the
 * warning must show.
 */
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Family;
using Kingdom.Run.Villager;
using System.Collections.Generic;
using TPLib;
using TPLib.Localization;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Run.Building.BuildingWorld
{
    public class CastleWarningDisplay : ABuildingWarningDisplay, ITooltipMinimalisticClient, ITooltipClient
    {
        /// <summary>
        /// This is null when no building is linked or the building is not a castle. The Missing
        /// properties dereference it without a check, so read them only after confirming a castle.
        /// </summary>
        public Castle.Castle Castle => Building != null ? Building as Castle.Castle : null;

        public bool MissingRegent => Castle.IsNeedingRegency && Castle.RegentSlot.Villager == null;

        public bool MissingSovereign => !Castle.HasSovereign();

        /// <summary>
        /// True only when a heritable title exists, has a default heir, and has no designated heir.
        /// With no title or no default heir, there is no warning.
        /// </summary>
        public bool MissingSovereignHeir => Castle.LinkedHeritableTitle != null && Castle.LinkedHeritableTitle.DefaultHeir != null && Castle.LinkedHeritableTitle.DesignatedHeir == null;

        public event System.Action OnRefreshTooltip = () => { };
        protected override bool MustShowWarning()
        {
            // The type checks come before the Missing properties, and && short-circuits, so those
            // properties are never read for a non-castle.
            return base.MustShowWarning() && Building != null && Building is Castle.Castle && (MissingRegent || MissingSovereign || MissingSovereignHeir);
        }

        protected override void UnregisterEvents(Building building)
        {
            base.UnregisterEvents(building);
            if (building is Castle.Castle castleBuilding)
            {
                castleBuilding.OnFamilyChanged -= RefreshFamilyChanged;
                castleBuilding.OnSovereignBecameAnAdult -= TriggerRefresh;
                castleBuilding.RegentSlot.OnVillagerChanged -= CheckVillagerChanged;
                // This mirrors RegisterEvents, so every handler added there is removed here under
                // the same title check.
                if (castleBuilding.LinkedHeritableTitle != null)
                {
                    castleBuilding.LinkedHeritableTitle.OnDesignatedHeirChanged -= CheckVillagerChanged;
                    castleBuilding.LinkedHeritableTitle.OnDefaultHeirChanged -= TriggerRefresh;
                }
            }
        }

        protected override void RegisterEvents(Building building)
        {
            base.RegisterEvents(building);
            if (building is Castle.Castle castleBuilding)
            {
                castleBuilding.OnFamilyChanged += RefreshFamilyChanged;
                castleBuilding.OnSovereignBecameAnAdult += TriggerRefresh;
                castleBuilding.RegentSlot.OnVillagerChanged += CheckVillagerChanged;
                if (castleBuilding.LinkedHeritableTitle != null)
                {
                    castleBuilding.LinkedHeritableTitle.OnDesignatedHeirChanged += CheckVillagerChanged;
                    castleBuilding.LinkedHeritableTitle.OnDefaultHeirChanged += TriggerRefresh;
                }
            }
        }

        /// <summary>
        /// These adapters discard their argument so that events with different signatures can share
        /// TriggerRefresh.
        /// </summary>
        void CheckVillagerChanged(Villager.Villager villager)
        {
            TriggerRefresh();
        }

        void RefreshFamilyChanged(Family.Family family)
        {
            TriggerRefresh();
        }

        void Start()
        {
            TooltipDisplayer.SetTooltipClient(this, true);
        }

        void TriggerRefresh()
        {
            // Tooltip listeners are notified before the warning is recomputed.
            OnRefreshTooltip?.Invoke();
            RefreshWarning();
        }

        public bool CanDisplayTooltip()
        {
            return MustShowWarning();
        }

        public IconString[] GetTooltipLines()
        {
            List<IconString> strings = new();

            // With no castle, the Missing properties are skipped and an empty array is returned.
            if (Castle != null)
            {
                // Lines are added in a fixed order (regent, sovereign, heir), so a castle missing
                // both a regent and a sovereign shows two lines.
                if (MissingRegent) strings.Add(CreateIconString(Localizer.Get("BuildingWarningTooltip_Sentence_MissingRegent"), null));
                if (MissingSovereign) strings.Add(CreateIconString(Localizer.Get("BuildingWarningTooltip_Sentence_Sovereign"), null));
                if (MissingSovereignHeir) strings.Add(CreateIconString(Localizer.Get("BuildingWarningTooltip_Sentence_MissingSovereignHeir"), null));
            }

            return strings.ToArray();
        }
    }
}
