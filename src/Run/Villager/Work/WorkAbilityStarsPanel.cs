/*
 * Draws a villager's ability at a building as a row of stars and serves the tooltip text that
 * explains the score. SetWorkEnvironment moves the stat-change subscriptions from the old villager
 * and building to the new ones and stores the building. It takes the work from the building's
 * linked work unless an override is passed. RefreshStars then converts the ability into per-star
 * fill amounts and marks the row boosted when the villager's aspiration trait matches the
 * building. The tooltip getters run only when CanDisplayTooltip allows.
 */
using Framework;
using Kingdom.Application.Generic;
using Kingdom.Run.Building;
using Kingdom.Run.Stat;
using Kingdom.Run.Villager.Trait;
using TPLib;
using UnityEngine;
using TPLib.UI.Tooltips;
using System.Text;
using System;
using Kingdom.Application.Localisation;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using TPLib.Localization;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces;
using TooltipClassInterface = TPLib.UI.Tooltips.TooltipClassInterface;

namespace Kingdom.Run.Villager.Work
{
    public class WorkAbilityStarsPanel : MonoBehaviour, TooltipClassInterface.ITooltipTitleClient, TooltipClassInterface.ITooltipClient, ITooltipValueClient, ITooltipComputationClient, ITooltipDescriptionClient, ITooltipEmphasisClient
    {
        [SerializeField]
        private WorkAbilityStar[] workAbilityStars;

        [SerializeField]
        private CanvasGroup starsCanvasGroup;

        [SerializeField]
        private GameObject boostedDecoration;

        [SerializeField]
        private TPGenericTooltipDisplayer tooltipDisplayer;

        /// <summary>
        /// Building, villager and work are set together by SetWorkEnvironment. The work can differ
        /// from the building's linked work when it is overridden.
        /// </summary>
        private Kingdom.Run.Building.Building building;
        private Villager villager;

        private Work work;

        public void RefreshStars()
        {
            // The stars are hidden while either the villager or the building is missing.
            this.starsCanvasGroup.Display(this.villager != null && this.building != null);
            if (this.villager == null || this.building == null) return;

            float value = -1;
            if (this.villager != null)
            {
                value = Work.GetVillagerWorkAbility(this.building, this.villager);
            }

            if (value == -1)
            {
                this.starsCanvasGroup.Display(false);
            }
            
            bool isStudentAspirationTraitValid = TraitsOwner.IsStudentAspirationTraitValid(this.building, this.villager.TraitsOwner.GetTrait(Trait.Trait.EnumSubCategory.Aspiration));

            // Scales the ability to star units before each star takes its share; with five stars,
            // 0.5 gives 2.5 before RoundToLowestMid.
            value = (value * this.workAbilityStars.Length).RoundToLowestMid();
            for (int i = 0; i < this.workAbilityStars.Length; i++)
            {
                // Star i gets the value minus i, clamped to the range 0 to 1. For a value of 2.5,
                // the stars fill 1, 1, 0.5, 0, 0.
                this.workAbilityStars[i].Refresh(Mathf.Clamp01(value - i), isStudentAspirationTraitValid);
            }

            if (this.boostedDecoration != null) this.boostedDecoration.SetActive(isStudentAspirationTraitValid);
        }
        
        public void SetWorkEnvironment(Kingdom.Run.Building.Building newBuilding, Villager newVillager, Work overrideWork = null)
        {
            // Unsubscribes using the old fields, so this must run before those fields are
            // overwritten.
            if (this.villager != null && this.building != null)
            {
                this.villager.StatsOwner.GetStatById(this.building.BuildingProfile.BuildingMainCarac.Id).OnStatChanged -= this.RefreshStars;
                this.villager.StatsOwner.GetStatById(this.building.BuildingProfile.BuildingPrimarySkill.Id).OnStatChanged -= this.RefreshStars;
            }
            
            // Expects the building profile to define both a main characteristic and a primary
            // skill, since both stats are looked up by id here.
            if (newVillager != null && newBuilding != null)
            {
                newVillager.StatsOwner.GetStatById(newBuilding.BuildingProfile.BuildingMainCarac.Id).OnStatChanged += this.RefreshStars;
                newVillager.StatsOwner.GetStatById(newBuilding.BuildingProfile.BuildingPrimarySkill.Id).OnStatChanged += this.RefreshStars;
            }

            this.building = newBuilding;
            // An override wins over the building's linked work. Nothing is redrawn here, so
            // RefreshStars must be called afterwards.
            this.work = building?.BuildingProfile.LinkedWork;
            if (overrideWork != null) this.work = overrideWork;
            this.villager = newVillager;
        }

        private void Awake()
        {
            // Registers this panel as the tooltip client, so the displayer takes its texts from
            // the getters below.
            this.tooltipDisplayer?.SetTooltipClient(this, true);
        }

        private void OnDestroy()
        {
            // Detaches from the stat events so that later stat changes no longer call
            // RefreshStars.
            if (this.villager != null && this.building != null)
            {
                this.villager.StatsOwner.GetStatById(this.building.BuildingProfile.BuildingMainCarac.Id).OnStatChanged -= this.RefreshStars;
                this.villager.StatsOwner.GetStatById(this.building.BuildingProfile.BuildingPrimarySkill.Id).OnStatChanged -= this.RefreshStars;
            }
        }
        
        /// <summary>
        /// Gate for the getters below, which dereference the work and the villager without further
        /// checks.
        /// </summary>
        public bool CanDisplayTooltip()
        {
            return this.work != null && this.villager != null;
        }

        public StringCanDisplayTrait GetDescriptionTooltipText()
        {
#pragma warning disable 618
            // Uses the stored work's name, or the name of the villager's current slot when no work
            // is stored. The name is formatted for the villager and inserted into the description
            // text.
            return TPSingleton<TextFormattingManager>.Instance.Format(Localizer.Format("WorkAbilityTooltip_Description", TPSingleton<TextFormattingManager>.Instance.Format(this.work != null ? this.work.GetLocalizedWorkName() : Work.GetLocalizedWorkName(this.villager.BuildingSlot), this.villager)), this.villager);
#pragma warning restore 618
        }
        
        public ImportanceString[] GetComputationDetailsTooltipTexts()
        {
            // The stats come from the work's building rather than the stored building field; the
            // two can differ when the work was overridden.
            Stat.Stat mainCarac = this.villager.StatsOwner.GetStatById(this.work.Building.BuildingProfile.BuildingMainCarac.Id);
            Stat.Stat primarySkill = this.villager.StatsOwner.GetStatById(this.work.Building.BuildingProfile.BuildingPrimarySkill.Id);

            StringBuilder charTooltipText = new StringBuilder();
            charTooltipText.AppendLocalised("WorkAbilityTooltip_Characteristic").AppendSpace().Append(":").AppendSpace();
            // Final values print with up to two decimals inside a Number style tag, so 12 shows as
            // 12 and 3.456 as 3.46.
            charTooltipText.AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty, mainCarac.GetFinalValue().ToString("#0.##")); charTooltipText.AppendSpace();
            charTooltipText.Append(mainCarac.StylizedLocalizedName);

            StringBuilder skillTooltipText = new StringBuilder(); 
            skillTooltipText.AppendLocalised("WorkAbilityTooltip_Skill").AppendSpace().Append(":").AppendSpace();
            skillTooltipText.AppendFormat("<style=\"Number\">{0}{1}</style>", string.Empty, primarySkill.GetFinalValue().ToString("#0.##")); skillTooltipText.AppendSpace();
            skillTooltipText.Append(primarySkill.StylizedLocalizedName);
            
            // The skill line comes first and the characteristic line second.
            return new ImportanceString[]
            {
                skillTooltipText.ToImportanceString(),
                charTooltipText.ToImportanceString(),
            };
        }

        public string GetTotalValueTooltipText()
        {
            // Uses a fixed scale of five regardless of how many star objects exist, so an ability
            // of 0.6 gives 3 before RoundToLowestMid.
            float resultAbility = (Work.GetVillagerWorkAbility(this.work.Building, villager) * 5).RoundToLowestMid();
            return string.Format("<style=\"Number\">{0}{1}</style>", string.Empty, resultAbility.ToString("#0.##"));
        }

        public string GetTitleTooltipText()
        {
#pragma warning disable 618
            return Localizer.Format("WorkAbilityTooltip_Title", TPSingleton<TextFormattingManager>.Instance.Format(this.work != null ? this.work.GetLocalizedWorkName() : Work.GetLocalizedWorkName(this.villager.BuildingSlot), this.villager));
#pragma warning restore 618
        }
        
        /// <summary>
        /// Starts as an empty delegate so it can be raised without a null check.
        /// </summary>
        public event Action OnRefreshTooltip = () => { };
        public string GetEmphasisTooltipText()
        {
            // The aspiration check uses the stored building. Returning null means there is no
            // emphasis text.
            if (TraitsOwner.IsStudentAspirationTraitValid(this.building, this.villager.TraitsOwner.GetTrait(Trait.Trait.EnumSubCategory.Aspiration)))
            {
                return TPSingleton<TextFormattingManager>.Instance.Format(Localizer.Get("WorkerSlot_Tooltip_AspirationMatch"), this.villager);
            }
            return null;
        }

        public ScaledSprite GetEmphasisTooltipIcon()
        {
            return new ScaledSprite(TPSingleton<TooltipManager>.Instance.GetSprite("Aspiration"));
        }
    }
}
