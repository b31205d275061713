/*
 * Fills the life page of the villager popup: citizen level and experience, current class,
 * portrait, home button, identity, need distribution, stat groups and gauges, trait groups, and
 * the villager's work. ChangeVillager hands each widget its part of the villager. Null propagation
 * means a null villager, or a missing citizen or building slot, passes null instead of throwing at
 * this level. Refresh then redraws every widget and finishes with the base refresh. The need boxes
 * are prepared on Awake, apart from any villager.
 */
using Kingdom.Run.Villager.Citizen.Display;
using Kingdom.Run.Stat.Display;
using Kingdom.Run.Villager.Class.Display;
using Kingdom.Run.Villager.Identity.Portrait;
using Kingdom.Run.Villager.Trait.Display;
using Kingdom.Run.Villager.Work;
using UnityEngine;

namespace Kingdom.Run.Villager.VillagerPopup
{
    public class VillagerPopupPageLife : VillagerPopupPage
    {
        [SerializeField]
        CitizenLevelDisplay citizenLogoLevelDisplay;
        [SerializeField]
        CitizenLevelDisplay citizenLabelLevelDisplay;
        [SerializeField]
        CitizenExperienceDisplay citizenExperienceDisplay;
        [SerializeField]
        ClassGroupDisplay classGroupDisplay;
        [SerializeField]
        VillagerPortraitPanel villagerPortraitPanel;
        [SerializeField]
        VillagerPopupHomeButton villagerPopupHomeButton;
        [SerializeField]
        VillagerPopupIdentityBox villagerPopupIdentityBox;
        [SerializeField]
        Citizen.Need.Display.NeedDistributionDisplay needDistributionDisplay;
        [SerializeField]
        StatGroupDisplay mainStatsGroupDisplay;
        [SerializeField]
        StatGroupDisplay otherStatDisplays;
        [SerializeField]
        StatDoubleGaugeDisplay statDoubleGaugeDisplay;
        [SerializeField]
        StatRatioSpriteDisplay statRatioSpriteDisplay;
        [SerializeField]
        BestCharacteristicDisplay bestCharacteristicDisplay;

        [SerializeField]
        TraitIdentitiesDescriptionDisplay traitIdentitiesDescriptionDisplay;
        [SerializeField]
        TraitsGroupDisplay personnalityTraitsGroupDisplay;
        [SerializeField]
        TraitsGroupDisplay congenitalTraitsGroupDisplay;
        [SerializeField]
        TraitsGroupDisplay workTraitGroupDisplay;
        [SerializeField]
        TraitsGroupDisplay lifeTraitsGroupDisplay;
        [SerializeField]
        TraitsGroupDisplay servicesTraitsGroupDisplay;
        [SerializeField]
        WorkAbilityDisplay workAbilityDisplay;
        [SerializeField]
        NoWorkDisplay noWorkDisplay;
        [SerializeField]
        BestWorksDisplay bestWorksDisplay;
        [SerializeField]
        VillagerPopupWorkButton villagerPopupWorkButton;

        public override void ChangeVillager(Villager newVillager)
        {
            base.ChangeVillager(newVillager);
            // Two level displays show the same citizen through different scene objects.
            this.citizenLogoLevelDisplay.ChangeCitizen(this.Villager?.Citizen);
            this.citizenLabelLevelDisplay.ChangeCitizen(this.Villager?.Citizen);
            this.citizenExperienceDisplay.ChangeCitizen(this.Villager?.Citizen);
            // With no villager the class display receives null; the chain assumes that a set
            // villager has a ClassesOwner.
            this.classGroupDisplay.ChangeClass(this.Villager?.ClassesOwner.CurrentClass);
            this.villagerPortraitPanel.ChangeVillager(this.Villager);
            this.villagerPopupHomeButton.ChangeVillager(this.Villager);
            this.villagerPopupIdentityBox.ChangeVillagerIdentity(this.Villager?.Identity);

            // Both the villager and its Citizen may be null here, and either case yields a null
            // need owner.
            this.needDistributionDisplay.ChangeNeedOwner(this.Villager?.Citizen?.NeedOwner);
            this.mainStatsGroupDisplay.ChangeLinkedStat(this.Villager?.StatsOwner);
            this.otherStatDisplays.ChangeLinkedStat(this.Villager?.StatsOwner);
            this.statDoubleGaugeDisplay.ChangeLinkedStat(this.Villager?.StatsOwner);
            this.statRatioSpriteDisplay.ChangeLinkedStat(this.Villager?.StatsOwner);
            this.bestCharacteristicDisplay.ChangeLinkedStat(this.Villager?.StatsOwner);

            this.traitIdentitiesDescriptionDisplay.ChangeTraitsOwner(this.Villager?.TraitsOwner);
            this.personnalityTraitsGroupDisplay.ChangeVillager(this.Villager);
            this.workTraitGroupDisplay.ChangeVillager(this.Villager);
            this.congenitalTraitsGroupDisplay.ChangeVillager(this.Villager);
            this.lifeTraitsGroupDisplay.ChangeVillager(this.Villager);
            this.servicesTraitsGroupDisplay.ChangeVillager(this.Villager);
            // The work display gets the work linked to the villager's building slot, or null when
            // the villager has no slot, together with the villager itself.
            this.workAbilityDisplay.SetWorkEnvironment(this.Villager?.BuildingSlot?.LinkedWork, this.Villager);
            // The no-work display, the best-works list and the work button take the villager
            // itself, not its work.
            this.noWorkDisplay.ChangeVillager(this.Villager);
            this.bestWorksDisplay.ChangeVillager(this.Villager);
            this.villagerPopupWorkButton.ChangeVillager(this.Villager);
        }
        public override void Refresh()
        {
            this.citizenLogoLevelDisplay.Refresh();
            this.citizenLabelLevelDisplay.Refresh();
            this.citizenExperienceDisplay.Refresh();
            this.classGroupDisplay.Refresh();
            this.villagerPortraitPanel.Refresh();
            this.villagerPopupHomeButton.Refresh();
            this.villagerPopupIdentityBox.Refresh();

            this.needDistributionDisplay.Refresh();
            this.mainStatsGroupDisplay.Refresh();
            this.otherStatDisplays.Refresh();
            this.statDoubleGaugeDisplay.Refresh();
            this.statRatioSpriteDisplay.Refresh();
            this.bestCharacteristicDisplay.Refresh();

            this.traitIdentitiesDescriptionDisplay.Refresh();
            this.personnalityTraitsGroupDisplay.Refresh();
            this.congenitalTraitsGroupDisplay.Refresh();
            this.workTraitGroupDisplay.Refresh();
            this.lifeTraitsGroupDisplay.Refresh();
            this.servicesTraitsGroupDisplay.Refresh();
            this.workAbilityDisplay.Refresh();
            this.noWorkDisplay.Refresh();
            this.bestWorksDisplay.Refresh();
            this.villagerPopupWorkButton.Refresh();

            // The base refresh runs last, after all widgets on this page have redrawn.
            base.Refresh();
        }

        protected override void Awake()
        {
            // The base Awake runs first; the need boxes are then filled empty, so the distribution
            // display has its boxes without needing a need owner.
            base.Awake();
            this.needDistributionDisplay.FillEmptyNeedBox();
        }
    }
}
