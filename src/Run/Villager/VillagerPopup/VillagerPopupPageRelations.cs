/*
 * Fills the relations page of the villager popup: portrait, identity and home button, a relation
 * slot where a second villager can be dropped, the list of the villager's relations, relation
 * action displays, stat gauges, liked and disliked topics, and trait identities. Init builds a
 * private RelationSlot copied from the town's template and listens for villagers dropped into its
 * display. The dropped villager is remembered and passed to every action display as the second
 * party. While subscribed, relation creation and removal update the slot display only when they
 * concern the dropped villager.
 */
using Kingdom.Run.Stat.Display;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Identity.Portrait;
using Kingdom.Run.Villager.SocialRelation;
using Kingdom.Run.Villager.SocialRelation.Display;
using Kingdom.Run.Villager.Topic.Display;
using Kingdom.Run.Villager.Trait.Display;
using Sirenix.Utilities;
using System;
using TPLib;
using UnityEngine;
namespace Kingdom.Run.Villager.VillagerPopup
{
    public class VillagerPopupPageRelations : VillagerPopupPage
    {
        [SerializeField]
        VillagerPortraitPanel villagerPortraitPanel;
        [SerializeField]
        VillagerPopupIdentityBox villagerPopupIdentityBox;
        [SerializeField]
        VillagerPopupHomeButton villagerPopupHomeButton;

        [SerializeField]
        SocialRelationSlotDisplay socialRelationSlotDisplay;
        [SerializeField]
        SocialRelationListDisplay socialRelationListDisplay;
        [SerializeField]
        RelationActionDisplay[] relationActionDisplays;

        [SerializeField]
        StatDoubleGaugeDisplay statDoubleGaugeDisplay;
        [SerializeField]
        StatRatioSpriteDisplay statRatioSpriteDisplay;

        [SerializeField]
        TopicsPanel likeTopicPanel;
        [SerializeField]
        TopicsPanel unlikeTopicPanel;

        [SerializeField]
        TraitIdentitiesDescriptionDisplay traitIdentitiesDescriptionDisplay;

        /// <summary>
        /// Created in Init; ChangeVillager and ChangeOtherVillager dereference it, so Init must run
        /// first.
        /// </summary>
        private RelationSlot relationSlot;
        /// <summary>
        /// The last villager reported by the slot display, used to filter relation events.
        /// </summary>
        private Villager currentDroppedVillager;

        public RelationSlot RelationSlot
        {
            get => this.relationSlot;
        }

        public override void ChangeVillager(Villager newVillager)
        {
            base.ChangeVillager(newVillager);
            this.villagerPortraitPanel.ChangeVillager(this.Villager);
            this.villagerPopupIdentityBox.ChangeVillagerIdentity(this.Villager?.Identity);
            this.villagerPopupHomeButton.ChangeVillager(this.Villager);

            // Switching the main villager empties the slot, so the second villager chosen for the
            // previous villager does not stay in it.
            this.relationSlot.ChangeVillager(null);
            this.socialRelationSlotDisplay.ChangeVillagerSlot(this.relationSlot);
            this.socialRelationListDisplay.ChangeVillager(this.Villager);
            this.relationActionDisplays.ForEach(x => x.ChangeMainVillager(this.Villager));

            this.statDoubleGaugeDisplay.ChangeLinkedStat(this.Villager?.StatsOwner);
            this.statRatioSpriteDisplay.ChangeLinkedStat(this.Villager?.StatsOwner);

            // The liked and disliked panels share one topics owner.
            this.likeTopicPanel.ChangeTopics(this.Villager?.TopicsOwner, null);
            this.unlikeTopicPanel.ChangeTopics(this.Villager?.TopicsOwner, null);

            this.traitIdentitiesDescriptionDisplay.ChangeTraitsOwner(this.Villager?.TraitsOwner);

        }
        public void ChangeOtherVillager(Villager otherVillager)
        {
            // Only the slot changes here; this call refreshes no display.
            this.relationSlot.ChangeVillager(otherVillager);
        }
        public override void Refresh()
        {
            this.villagerPortraitPanel.Refresh();
            this.villagerPopupIdentityBox.Refresh();
            this.villagerPopupHomeButton.Refresh();

            this.socialRelationSlotDisplay.Refresh();
            this.socialRelationListDisplay.Refresh();
            this.relationActionDisplays.ForEach(x => x.Refresh());

            this.statDoubleGaugeDisplay.Refresh();
            this.statRatioSpriteDisplay.Refresh();

            this.likeTopicPanel.Refresh();
            this.unlikeTopicPanel.Refresh();

            this.traitIdentitiesDescriptionDisplay.Refresh();
            base.Refresh();
        }
        public override void Init()
        {
            // The guard builds the slot once and keeps the drop handler from being added twice.
            if (this.Initialised == false)
            {
                // A new slot of the template's kind is filled by Copy and then initialised, so
                // this page changes its own slot's villager and not the town's.
                this.relationSlot = TPSingleton<TownManager>.Instance.SocialRelationOwner.RelationSlot.CreateInstance();
                this.relationSlot.Copy(TPSingleton<TownManager>.Instance.SocialRelationOwner.RelationSlot);
                this.relationSlot.Init();
                this.socialRelationSlotDisplay.OnVillagerChanged += RefreshOnRelationSlotVillagerChanged;
                this.socialRelationListDisplay.Init();
                this.relationActionDisplays.ForEach(x => x.Init());
                // The base setup runs after the slot and the displays are ready.
                base.Init();
            }
        }

        protected override void Subscribe()
        {
            base.Subscribe();
            this.Villager.SocialRelations.OnNewRelationCreated += RefreshOnRelationChanged;
            this.Villager.SocialRelations.OnRelationRemoved += RefreshOnRelationChanged;
        }
        protected override void Unsubscribe()
        {
            base.Unsubscribe();
            this.Villager.SocialRelations.OnNewRelationCreated -= RefreshOnRelationChanged;
            this.Villager.SocialRelations.OnRelationRemoved -= RefreshOnRelationChanged;
        }

        void RefreshOnRelationChanged(Villager relationVillager)
        {
            // Events about other villagers are ignored, because the slot shows only the relation
            // with the dropped villager.
            if (this.currentDroppedVillager == relationVillager)
            {
                if (this.Villager.SocialRelations.HasARelationWith(relationVillager))
                {
                    // If a relation still exists after the event it is shown; otherwise the slot
                    // is cleared, which covers removal.
                    this.socialRelationSlotDisplay.ChangeRelation(this.Villager.SocialRelations.GetRelationWith(relationVillager, SocialRelationOwner.EnumCategory.None));
                }
                else
                {
                    this.socialRelationSlotDisplay.ChangeRelation(null);
                }
                this.socialRelationSlotDisplay.Refresh();
            }
        }
        void RefreshOnRelationSlotVillagerChanged(Villager droppedVillager)
        {
            this.currentDroppedVillager = droppedVillager;
            // Each action display gets the dropped villager as its second party and redraws right
            // away.
            this.relationActionDisplays.ForEach(relationActionDisplay =>
            {
                relationActionDisplay.ChangeSecondVillager(droppedVillager);
                relationActionDisplay.Refresh();
            });
        }
    }
}
