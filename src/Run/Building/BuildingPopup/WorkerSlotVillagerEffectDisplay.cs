/*
 * A MonoBehaviour tooltip client that lists how a building affects the villager working in one
 * worker slot. On Start it registers itself with its tooltip displayer. ChangeWorkerSlot points it
 * at a slot and tracks that slot's villager changes, while OnClientSet and OnClientRemove
 * subscribe and unsubscribe a day-change refresh. The computation lines put the building's health,
 * morale and skill effects first, each claimed and removed from a working copy, followed by every
 * remaining effect's own lines in their original order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingPopup
{
    public class WorkerSlotVillagerEffectDisplay : MonoBehaviour,
        TPLib.UI.Tooltips.TooltipClassInterface.ITooltipTitleClient,
        TPLib.UI.Tooltips.TooltipClassInterface.ITooltipClient,
        ITooltipComputationClient,
        ITooltipEmphasisClient,
        TPLib.UI.Tooltips.TooltipClassInterface.IClientUtilsRemoteEvent,
        TPLib.UI.Tooltips.TooltipClassInterface.IClientUtilsSetter
    {
        [SerializeField]
        private TPLib.UI.Tooltips.TPGenericTooltipDisplayer tooltipDisplayer = null;
        /// <summary>
        /// Starts with an empty handler so the event is never null when raised.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };

        private Run.Villager.Villager villager = null;
        public WorkerSlot WorkerSlot { get; private set; } = null;

        /// <summary>
        /// Detaches from the previous slot before attaching, so switching slots never leaves two
        /// subscriptions; the new slot must be non-null because it is subscribed to at once.
        /// </summary>
        public void ChangeWorkerSlot(WorkerSlot workerSlot)
        {
            if (WorkerSlot != null)
            {
                WorkerSlot.OnVillagerChanged -= RefreshOnVillagerChanged;
            }

            WorkerSlot = workerSlot;
            WorkerSlot.OnVillagerChanged += RefreshOnVillagerChanged;
        }

        private void RefreshOnVillagerChanged(Run.Villager.Villager newVillager)
        {
            // Only a departure is handled: it drops the day-change refresh, and a newly arrived
            // villager does not re-add it here.
            if (newVillager == null)
            {
                this.OnClientRemove();
            }
        }

        private void Start()
        {
            this.tooltipDisplayer?.SetTooltipClient(this, true);
        }

        /// <summary>
        /// The tooltip is offered only for an unlocked slot holding a villager that has a
        /// ClassesOwner, which the text getters below rely on.
        /// </summary>
        public bool CanDisplayTooltip()
        {
            return this.WorkerSlot != null
                && this.WorkerSlot.Villager != null
                && !this.WorkerSlot.IsLocked
                && this.WorkerSlot.Villager.ClassesOwner != null;
        }
        
        public void TriggerRefreshTooltip()
        {
            this.OnRefreshTooltip?.Invoke();
        }

        public virtual ImportanceString[] GetComputationDetailsTooltipTexts()
        {
            List<ImportanceString> importanceStrings = new List<ImportanceString>();

            // The effects are copied into a list so each Compute* step can remove what it claims
            // without changing the building's own array.
            BuildingProductionEffect[] effects = WorkerSlot.Building.BuildingEffects.ProductionsEffects.Effects;
            List<BuildingProductionEffect> remainingEffects = new List<BuildingProductionEffect>();

            foreach (BuildingProductionEffect effect in effects)
            {
                remainingEffects.Add(effect);
            }
            
            int baseTime = WorkerSlot.Building.BuildingEffects.ProductionsEffects.BaseTime;

            // The call order fixes the line order: health, then morale, then skills, then the
            // rest.
            this.ComputeHealthLine(ref remainingEffects, ref importanceStrings);
            this.ComputeMoraleLine(ref remainingEffects, ref importanceStrings);
            this.ComputeSkillsLines(ref remainingEffects, baseTime, ref importanceStrings);
            
            foreach(BuildingProductionEffect effect in remainingEffects)
            {
                // Effects returning null or an empty array add no lines.
                ImportanceString[] importanceString = effect.GetTooltipComputationLocaLine(this.WorkerSlot);
                if (importanceString != null && importanceString.Length > 0)
                {
                    importanceStrings.AddRange(importanceString);
                }
            }

            return importanceStrings.ToArray();
        }
        
        public virtual string GetTitleTooltipText()
        {
            return Localizer.Get("WorkerSlot_VillagerEffects_Tooltip_Title");
        }
        
        public virtual string GetEmphasisTooltipText()
        {
            if (this.WorkerSlot.Building == null
                || this.WorkerSlot.Building.BuildingProfile == null
                || this.WorkerSlot.Building.BuildingProfile.BuildingMainClass == null)
            {
                return null;
            }

            // A transition time of 0 means there is no countdown to show, so no emphasis text.
            if (this.WorkerSlot.Villager.ClassesOwner.ClassTransitionTime == 0)
            {
                return null;
            }
            return Localizer.Format("WorkerSlot_VillagerEffects_Tooltip_TimeBeforeNewClass",
                                     Localizer.Get(this.WorkerSlot.Building.BuildingProfile.BuildingMainClass.NameLocaKey),
                                     this.WorkerSlot.Villager.ClassesOwner.ClassTransitionTime);
        }

        public void OnClientRemove()
        {
            // Mirrors OnClientSet, removing the same day-change handler.
            TPSingleton<TimeManager>.Instance.OnDayChanged-= TriggerRefreshTooltip;
        }
        
        public void OnClientSet()
        {
            TPSingleton<TimeManager>.Instance.OnDayChanged += TriggerRefreshTooltip;
        }

        public ScaledSprite GetEmphasisTooltipIcon()
        {
            return null;
        }

        private void ComputeHealthLine(ref List<BuildingProductionEffect> effects, ref List<ImportanceString> lines)
        {
            // Only the first DecreaseStatEffect on the stat with id "Health" is claimed.
            BuildingProductionEffect healthStatAttackingBuilding = effects.FirstOrDefault(x => x is DecreaseStatEffect decreaseStatEffect && decreaseStatEffect.StatDecreased.Id == "Health");
            if (healthStatAttackingBuilding is DecreaseStatEffect statEffect)
            {
                lines.AddRange(statEffect.GetTooltipComputationLocaLine(this.WorkerSlot));
                effects.Remove(healthStatAttackingBuilding);
            }
        }

        private void ComputeMoraleLine(ref List<BuildingProductionEffect> effects, ref List<ImportanceString> lines)
        {
            // A class-based morale decrease takes priority; when one is found, the plain morale
            // decrease is left among the remaining effects rather than shown here.
            BuildingProductionEffect general = effects.FirstOrDefault(x => x is DecreaseStatByClassEffect decreaseStatEffect && decreaseStatEffect.StatDecreased.Id == Kingdom.Run.Town.TownManager.MoraleStat.Id);
            if (general is DecreaseStatByClassEffect generalEff)
            {
                lines.AddRange(generalEff.GetTooltipComputationLocaLine(this.WorkerSlot));
                effects.Remove(general);
                return;
            }

            BuildingProductionEffect normal = effects.FirstOrDefault(x => x is DecreaseStatEffect decreaseStatEffect && decreaseStatEffect.StatDecreased.Id == Kingdom.Run.Town.TownManager.MoraleStat.Id);
            if (normal is DecreaseStatEffect normalEff)
            {
                lines.AddRange(normalEff.GetTooltipComputationLocaLine(this.WorkerSlot));
                effects.Remove(normal);
            }
        }

        private void ComputeSkillsLines(ref List<BuildingProductionEffect> effects, int baseTime, ref List<ImportanceString> lines)
        {
            // Only the first IncreaseSkillsEffect is claimed; any others are listed with the
            // remaining effects.
            BuildingProductionEffect skills = effects.FirstOrDefault(x => x is IncreaseSkillsEffect);
            if (skills is IncreaseSkillsEffect skillsEffect)
            {
                lines.AddRange(skillsEffect.GetTooltipComputationLocaLine(this.WorkerSlot));
                effects.Remove(skills);
            }
        }
    }
}
