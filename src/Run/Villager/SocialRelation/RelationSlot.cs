/*
 * Villager slot that also carries the Relation tied to its villager, and clears that relation when
 * the slot is emptied. It is created through CreateInstance, does nothing in Init, and returns
 * null from Serialize, so the relation is held only at runtime.
 */
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Building;
using Kingdom.Run.Villager.Slot;
using UnityEngine;

namespace Kingdom.Run.Villager.SocialRelation
{
	public class RelationSlot : VillagerSlot, IInstanceCreator<RelationSlot>
    {
        public Relation Relation
        {
            get;
            private set;
        }

        public RelationSlot CreateInstance()
        {
            return new RelationSlot();
        }

        public override void Init()
        {
        }

        /// <summary>
        /// The base change runs first. Only a null villager drops the relation, so swapping in
        /// another villager keeps the old Relation until SetRelation is called.
        /// </summary>
        public override void ChangeVillager(Villager newVillager)
        {
            base.ChangeVillager(newVillager);

            if(newVillager == null)
            {
                this.Relation = null;
            }
        }

        public void SetRelation(Relation relation)
        {
            this.Relation = relation;
        }

        public override ISerializedData Serialize()
        {
            return null;
        }
    }
}
