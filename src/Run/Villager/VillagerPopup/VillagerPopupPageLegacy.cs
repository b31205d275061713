/*
 * Fills the family page of the villager popup: five portrait rows for grandparents, parents,
 * partner, ex-partners and children, plus the portrait, identity box, home button, stat displays
 * and trait displays. ChangeVillager rebinds every widget to the new villager and passes
 * null-propagated data, so a null villager clears them. Refresh redraws them all. While
 * subscribed, changes to the villager's family run RefreshFamily, which redoes the family lookups
 * and a full Refresh. Init runs once and wires each portrait row's scroll events.
 */
using System;
using System.Linq;
using Kingdom.Run.Stat.Display;
using Kingdom.Run.Villager.Identity.Portrait;
using Kingdom.Run.Villager.Trait.Display;
using UnityEngine;

namespace Kingdom.Run.Villager.VillagerPopup
{
    public class VillagerPopupPageLegacy : VillagerPopupPage
    {
        [SerializeField]
        VillagerPopupPortraitsPanel grandparentsPanel;
        [SerializeField]
        VillagerPopupPortraitsPanel parentsPanel;
        [SerializeField]
        VillagerPopupPortraitsPanel partnerPanel;
        [SerializeField]
        VillagerPopupPortraitsPanel exPanel;
        [SerializeField]
        VillagerPopupPortraitsPanel childrenPanel;
        [SerializeField]
        VillagerPortraitPanel villagerPortraitPanel;
        [SerializeField]
        VillagerPopupIdentityBox villagerPopupIdentityBox;
        [SerializeField]
        VillagerPopupHomeButton villagerPopupHomeButton;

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
        TraitsGroupDisplay lifeTraitsGroupDisplay;

        public override void ChangeVillager(Villager newVillager)
        {
            base.ChangeVillager(newVillager);
            // Family rows are filled before the other widgets, and each row turns a null list into
            // an empty one.
            this.ChangeFamily();
            this.villagerPortraitPanel.ChangeVillager(this.Villager);
            this.villagerPopupIdentityBox.ChangeVillagerIdentity(this.Villager?.Identity);
            this.villagerPopupHomeButton.ChangeVillager(this.Villager);

            this.statDoubleGaugeDisplay.ChangeLinkedStat(this.Villager?.StatsOwner);
            this.statRatioSpriteDisplay.ChangeLinkedStat(this.Villager?.StatsOwner);
            this.bestCharacteristicDisplay.ChangeLinkedStat(this.Villager?.StatsOwner);

            this.traitIdentitiesDescriptionDisplay.ChangeTraitsOwner(this.Villager?.TraitsOwner);
            this.personnalityTraitsGroupDisplay.ChangeVillager(this.Villager);
            this.congenitalTraitsGroupDisplay.ChangeVillager(this.Villager);
            this.lifeTraitsGroupDisplay.ChangeVillager(this.Villager);
        }
        public override void Refresh()
        {
            this.grandparentsPanel.Refresh();
            this.parentsPanel.Refresh();
            this.partnerPanel.Refresh();
            this.exPanel.Refresh();
            this.childrenPanel.Refresh();
            this.villagerPortraitPanel.Refresh();
            this.villagerPopupIdentityBox.Refresh();
            this.villagerPopupHomeButton.Refresh();

            this.statDoubleGaugeDisplay.Refresh();
            this.statRatioSpriteDisplay.Refresh();
            this.bestCharacteristicDisplay.Refresh();

            this.traitIdentitiesDescriptionDisplay.Refresh();
            this.personnalityTraitsGroupDisplay.Refresh();
            this.congenitalTraitsGroupDisplay.Refresh();
            this.lifeTraitsGroupDisplay.Refresh();

            base.Refresh();
        }
        public override void Init()
        {
            // The guard makes the base setup and the row event hookups happen once; calling Init
            // again would subscribe each row's scroll handlers twice.
            if(this.Initialised == false)
            {
                base.Init();
                this.grandparentsPanel.Init();
                this.parentsPanel.Init();
                this.partnerPanel.Init();
                this.exPanel.Init();
                this.childrenPanel.Init();
            }
        }

        protected override void Unsubscribe()
        {
            base.Unsubscribe();
            // Expects a villager to be set; a villager without a family has nothing to
            // unsubscribe.
            if(this.Villager.Family != null)
            {
                this.Villager.Family.OnChildrenChanged -= RefreshFamily;
                this.Villager.Family.OnThisFamilyChanged -= RefreshFamily;
            }
        }
        protected override void Subscribe()
        {
            base.Subscribe();
            if(this.Villager.Family != null)
            {
                // Both family events lead to RefreshFamily, which rebuilds every family row, not
                // only the one that changed.
                this.Villager.Family.OnChildrenChanged += RefreshFamily;
                this.Villager.Family.OnThisFamilyChanged += RefreshFamily;
            }
        }

        void ChangeMaritalSituation()
        {
            // When a villager is set, the partner row gets a single entry, which is null when the
            // villager has no family; the ex row gets the villager's ex-partner list.
            this.partnerPanel.ChangeVillagers(this.Villager != null ? new Villager[]{ this.Villager.Family?.MarriedCouple.GetPartner(this.Villager) } : null);
            this.exPanel.ChangeVillagers(this.Villager?.Legacy.ExPartners.ToArray());
        }
        void ChangeChildren()
        {
            this.childrenPanel.ChangeVillagers(this.Villager?.Legacy.Relative.Children.ToArray());
        }
        void ChangeFamily()
        {
            this.ChangeGrandParents();
            this.ChangeParents();
            this.ChangeMaritalSituation();
            this.ChangeChildren();
        }
        void ChangeGrandParents()
        {
            // Grandparents come in a fixed order of four: the ParentPartner's two parents, then
            // the ParentOwner's two. A missing parent leaves both of its slots null.
            this.grandparentsPanel.ChangeVillagers(this.Villager != null ? new Villager[]
            {
                this.Villager.Legacy.Relative.ParentPartner?.Legacy.Relative.ParentPartner,this.Villager.Legacy.Relative.ParentPartner?.Legacy.Relative.ParentOwner,
                this.Villager.Legacy.Relative.ParentOwner?.Legacy.Relative.ParentPartner,this.Villager.Legacy.Relative.ParentOwner?.Legacy.Relative.ParentOwner
            } : null);
        }
        void ChangeParents()
        {
            // Two slots, ParentPartner then ParentOwner, and either may be null.
            this.parentsPanel.ChangeVillagers(this.Villager != null ? new Villager[]
            {
                this.Villager.Legacy.Relative.ParentPartner ,this.Villager.Legacy.Relative.ParentOwner
            } : null);
        }
        /// <summary>
        /// Called by family events: it reads the family again first, so Refresh draws the updated
        /// relatives.
        /// </summary>
        void RefreshFamily()
        {
            this.ChangeFamily();
            this.Refresh();
        }
    }
}
