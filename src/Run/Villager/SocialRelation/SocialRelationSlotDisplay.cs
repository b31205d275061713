/*
 * A villager slot in the UI that also carries a social relation and passes it on to its portrait
 * panel. Changing the slot reads the relation again from the slot. Dropping a villager places them
 * in the slot and, if they are related to the villager open in the popup, attaches that relation.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Slot;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.SocialRelation
{
    public class SocialRelationSlotDisplay : VillagerSlotDisplay
    {
        #region Fields private

        private Kingdom.Run.Villager.SocialRelation.Relation relation;

        #endregion

        #region Properties

        public RelationSlot RelationSlot => VillagerSlot as RelationSlot;

        #endregion

        #region Public methods
        /// <summary>
        /// Hides the base member with new. The relation is stored, but it is only forwarded when
        /// the portrait panel is a VillagerSocialRelationPortrait; any other panel never sees it.
        /// </summary>
        public new void ChangeRelation(Kingdom.Run.Villager.SocialRelation.Relation newRelation)
        {
            relation = newRelation;
            if(VillagerPortraitPanel is VillagerSocialRelationPortrait villagerPortraitPanel)
            {
                villagerPortraitPanel.ChangeRelation(relation);
            }
        }
        public override void ChangeVillagerSlot(VillagerSlot newSlot)
        {
            base.ChangeVillagerSlot(newSlot);

            // An inactive object, or a slot that is not a RelationSlot, clears the relation by
            // passing null.
            ChangeRelation(gameObject.activeSelf && RelationSlot != null ?
                RelationSlot.Relation
                : null);
        }

        public override bool CanDrop(Villager droppedVillager)
        {
            // Refuses the villager already open in the popup, so a villager cannot be dropped into
            // their own relation list.
            return base.CanDrop(droppedVillager) && TPSingleton<UILinker>.Instance.VillagerPopup.Villager != droppedVillager;
        }

        public override bool DropVillager(Villager droppedVillager)
        {
            if (!CanDrop(droppedVillager))
            {
                return false;
            }

            RelationSlot.ChangeVillager(droppedVillager);

            // The existence check asks the dropped villager, but the relation stored is taken from
            // the popup villager's list, so the slot holds the popup villager's side of the pair.
            if (droppedVillager.SocialRelations.HasARelationWith(TPSingleton<UILinker>.Instance.VillagerPopup.Villager))
            {
                RelationSlot.SetRelation(TPSingleton<UILinker>.Instance.VillagerPopup.Villager.SocialRelations.GetRelationWith(droppedVillager));
            }

            return true;
        }
        #endregion

    }
}
