/*
 * Student slot that designates an heir for a linked HeritableTitle, which SetHeritableTitle must
 * supply before any villager change since ChangeVillager uses it unconditionally. Only villagers
 * whose age step lies between Child and Teen are mentorable; for them the slot also becomes their
 * work, while others may sit in it without their work being touched. The slot tracks the
 * occupant's exile and aging: exile hands the seat to the title's default heir, entering the
 * Child–Teen band claims the villager as student, and reaching Adult ends the work link while
 * keeping them as designated heir.
 */
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.HeritableTitle;
using Kingdom.Run.Villager.Identity;
using TPLib;

namespace Kingdom.Run.Building
{
    [System.Serializable]
    public class HeirSlot : StudentSlot, ICanInheritHeritableTitle
    {
        public new class HeirSlotSerialized : StudentSlotSerialized
        {
        }
        
        public HeirSlot(Building newBuilding) : base(newBuilding)
        {
        }

        public HeritableTitle LinkedHeritableTitle { get; private set; }


        public override bool CanFreelyQuit()
        {
            // Replaces the ILiveable check so an heir can always be moved out.
            return true;
        }

        public override bool CanReplaceNewVillagerWork(Villager.Villager newVillager)
        {
            // Only an eligible newcomer is pulled from their old building slot and given this slot
            // as work.
            return newVillager != null && CanVillagerBeMentored(newVillager);
        }

        public override bool CanReplaceOldVillagerWork(Villager.Villager oldVillager)
        {
            // The outgoing villager's work is cleared only when that work is this very slot.
            return oldVillager != null && oldVillager.BuildingSlot != null && oldVillager.BuildingSlot == this;
        }

        public override bool CanFillGauge()
        {
            return base.CanFillGauge() && CanVillagerBeMentored(Villager);
        }

        public override bool CanVillagerBeMentored(Villager.Villager potentialStudent)
        {
            // Both ends are inclusive: Child and Teen qualify, any step past Teen does not.
            return base.CanVillagerBeMentored(potentialStudent) && potentialStudent.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId >= AgeStepId.Child && !(potentialStudent.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId > AgeStepId.Teen);
        }

        public override void ChangeVillager(Villager.Villager newVillager)
        {
            if (newVillager == Villager)
                return;
            
            // Teardown of the previous heir runs before base.ChangeVillager, while Villager still
            // refers to them.
            if (Villager != null)
            {
                Villager.OnExiled -= CheckOnVillagerExiled;
                Villager.Identity.PhysicalIdentity.PhysicalAging.OnDetailedAgeStepChanged -= CheckVillagerAgeStepChanged; 
                Villager.Legacy.TitleHeredity.ChangeTitleToInheritAsDesignatedHeir(null);
                
                // Revoke effects fire unless the outgoing villager already owns the title.
                if (LinkedHeritableTitle.Owner == null || LinkedHeritableTitle.Owner.Id != Villager.Id)
                    TriggerRevokedHeirEffects(Villager);
                
                LinkedHeritableTitle.TriggerOnDesignatedHeirRemoved(Villager);
            }
            
            base.ChangeVillager(newVillager);
            
            if (newVillager != null)
            {
                newVillager.OnExiled += CheckOnVillagerExiled;
                Villager.Identity.PhysicalIdentity.PhysicalAging.OnDetailedAgeStepChanged += CheckVillagerAgeStepChanged;
                Villager.Legacy.TitleHeredity.ChangeTitleToInheritAsDesignatedHeir(LinkedHeritableTitle);
            }
            
            // Raised on every real change, with null when the heir is cleared.
            LinkedHeritableTitle.TriggerOnDesignatedHeirChanged(newVillager);
        }
        
        public override BuildingSlot CreateInstance(Building building)
        {
            return new HeirSlot(building);
        }
        
        public void SetHeritableTitle(HeritableTitle newTitle)
        {
            LinkedHeritableTitle = newTitle;
        }

        protected override bool CanFillMentoringGauge()
        {
            // Mentoring also needs an occupant and a building with mentoring or mentoring effects.
            return CanFillGauge() && Villager != null && (Building.HasMentoring || Building.HasMentoringEffects);
        }

        /// <summary>
        /// Left empty so the base reaction to adulthood is replaced; CheckVillagerAgeStepChanged
        /// handles that step.
        /// </summary>
        protected override void CheckStudentBecameAdult(AgeStepId newAgeStepId)
        {
            
        }

        protected virtual void CheckVillagerAgeStepChanged(AgeStepId oldAgeStepId, AgeStepId newAgeStepId)
        {
            if (newAgeStepId is >= AgeStepId.Child and <= AgeStepId.Teen && oldAgeStepId is < AgeStepId.Child or > AgeStepId.Teen)
            {
                // On entering Child–Teen the villager leaves any other building slot and takes
                // this slot as work.
                if (Villager.BuildingSlot != null && Villager.BuildingSlot != this)
                    Villager.BuildingSlot.ChangeVillager(null);

                Villager.ChangeWork(this);

                TriggerOnVillagerMentored(Villager);
            }

            if (newAgeStepId >= AgeStepId.Adult)
            {
                // Going from Child–Teen to Adult refreshes the mentorship relation with the linked
                // mentor, if any, and clears the work while the villager stays seated.
                if (oldAgeStepId is >= AgeStepId.Child and <= AgeStepId.Teen)
                {
                    if (LinkedMentorSlot.Villager != null)
                        TownManager.Instance.SocialRelationOwner.RefreshMentorshipRelation(Villager, LinkedMentorSlot.Villager);

                    Villager.ChangeWork(null);
                }
            }
        }

        protected virtual void TriggerRevokedHeirEffects(Villager.Villager villager)
        {
            if (LinkedHeritableTitle.CanTriggerEffects)
                LinkedHeritableTitle.HeritableTitleEffects.TriggerRevokeDesignatedHeirEffects(villager);
        }

        protected override void UnsubscribeOnRestart()
        {
            base.UnsubscribeOnRestart();

            if (Villager != null)
            {
                Villager.OnExiled -= CheckOnVillagerExiled;
                Villager.Identity.PhysicalIdentity.PhysicalAging.OnDetailedAgeStepChanged -= CheckVillagerAgeStepChanged;
            }
        }

        private void CheckOnVillagerExiled()
        {
            // An exiled heir is replaced by the title's default heir, which runs the full
            // ChangeVillager teardown.
            ChangeVillager(LinkedHeritableTitle.DefaultHeir);
        }
        
        public override void Deserialize(Framework.Save.ISerializedData serializedData)
        {
            // Missing save data leaves the slot as it is.
            if (serializedData == null)
                return;
            
            base.Deserialize(serializedData);
        }
        

        public override Framework.Save.ISerializedData Serialize()
        {
            return new HeirSlotSerialized
            {
                IsLocked = IsLocked,
                VillagerId = (Villager != null) ? Villager.Id : null,
                Gauge = CurrentGaugeTime,
                MentoringGauge = CurrentMentoringGaugeTime,
                AspirationEvolChancesGaugeTime = AspirationEvolChancesGaugeTime,
                AspirationEvolChancesRaw = AspirationEvolChancesRaw,
                AspirationEvolChancesBonus = AspirationEvolChancesBonus
            };
        }
    }
}
