/*
 * Worker slot for an apprentice who is tied to a mentor slot. It fills two gauges. Finishing the
 * production gauge triggers the building's mentoring effects; finishing the mentoring gauge
 * triggers the owner's global student effects; both fill only while a student and a mentor are
 * seated. A separate day counter regularly raises the student's aspiration evolution chance
 * through the building's IncreaseAspirationalTraitMentoringEffect. Assigning a villager subscribes
 * to its aging, so reaching adulthood ends the apprenticeship and empties the slot. Save data adds
 * the aspiration fields to the base worker slot fields.
 */
using Framework.Save;
using Kingdom.Run.Villager.Slot;
using Kingdom.Run.Villager.Work;
using System;
using System.Linq;
using TPLib;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Town;
using TPLib.Debugging;
using UnityEngine;

namespace Kingdom.Run.Building.Mentoring
{
	[Serializable]
	public class StudentSlot : Kingdom.Run.Building.BuildingProduction.WorkerSlot, ISerializable
	{
        /// <summary>
        /// Static, so it is shared by every student slot. It is raised whenever a villager that
        /// passes CanVillagerBeMentored is placed in any slot.
        /// </summary>
        public static event Action<Villager.Villager> OnVillagerMentored = delegate { };

        public event Action OnAspirationEvolChancesChanged = delegate { };
        
        public float AspirationEvolChancesRaw { get; set; } = float.MinValue;

		public int AspirationEvolChancesGaugeTime { get; set; }


		public BuildingSlot LinkedMentorSlot { get; private set; }

		[SerializeField, Tooltip("Which apprentice work is linked to this slot?")]
		private Work overrideLinkedWork;
		public override Work LinkedWork
		{
			get => overrideLinkedWork;
		}




		/// <summary>
		/// The effective chance is the saved raw value plus the separately stored bonus; each is
		/// saved on its own.
		/// </summary>
		public float AspirationEvolChances
		{
			get
			{
				return AspirationEvolChancesRaw + AspirationEvolChancesBonus;
			}
		}

		public float AspirationEvolChancesBonus { get; set; }




		public StudentSlot(Building newBuilding) : base(newBuilding) { }

        #region Public methods
		public override bool CanFillGauge()
        {
			// The production gauge needs a built, unlocked building with a gauge, a seated student
			// and a seated mentor.
			return Building.IsBuilt && HasGauge && !IsLocked && Villager != null && LinkedMentorSlot.Villager != null;
		}

		public virtual bool CanVillagerBeMentored(Villager.Villager potentialStudent)
        {
			// The base rule accepts any non-null villager. StudentSlotGroup counts active students
			// using this rule.
			return potentialStudent != null;
		}

		public override void ChangeVillager(Villager.Villager newVillager)
        {
			// The outgoing villager is unsubscribed first so that its later aging can no longer
			// empty this slot.
			if (Villager != null)
            {
				Villager.Identity.PhysicalIdentity.PhysicalAging.OnAgeStepChanged -= CheckStudentBecameAdult;
			}
			
			base.ChangeVillager(newVillager);

			if (newVillager != null)
			{
				newVillager.Identity.PhysicalIdentity.PhysicalAging.OnAgeStepChanged += CheckStudentBecameAdult;

				if (CanVillagerBeMentored(newVillager))
				{
					OnVillagerMentored.Invoke(newVillager);
				}
			}
			
			// Resets on every change, including clearing the slot, so the next student starts a
			// new aspiration period.
			AspirationEvolChancesGaugeTime = 0;
		}

		/// <summary>
		/// Copies the given refSlot.
		/// </summary>
		/// <param name="refSlot">The slot to copy.</param>
		public override void Copy(VillagerSlot refSlot)
		{
			base.Copy(refSlot);

			// The direct cast requires refSlot to be a StudentSlot.
			StudentSlot refMentoredSlot = (StudentSlot)refSlot;

			overrideLinkedWork = refMentoredSlot.overrideLinkedWork;
		}

		/// <summary>
		/// StudentSlotGroup calls this to build a separate slot of the same type for each building
		/// before copying the template into it.
		/// </summary>
		public override BuildingSlot CreateInstance(Kingdom.Run.Building.Building building)
		{
			return new StudentSlot(building);
		}

        public float GetIntelligenceEducatedTraitBonus()
        {
            // Requires a seated villager. It returns the StatBonusAmount of the first
            // AffectStatTraitEffect on the villager's "Educated" trait, or 0 if the trait or
            // effect is missing.
            Villager.Trait.Trait educatedTrait = Villager.TraitsOwner.GetTrait("Educated");

            if (educatedTrait != null && educatedTrait.RefTraitEffects != null)
            {
                if (
                    educatedTrait.RefTraitEffects.FirstOrDefault(x => x is Villager.Trait.TraitEffect.AffectStatTraitEffect) is
                    Villager.Trait.TraitEffect.AffectStatTraitEffect intelligenceBonusTrait)
                {
                    return intelligenceBonusTrait.StatBonusAmount;
                }
            }

            return 0f;
        }

        public void SetMentorSlot(BuildingSlot newMentorSlot)
		{
			LinkedMentorSlot = newMentorSlot;
		}

		protected static void TriggerOnVillagerMentored(Villager.Villager newStudent)
		{
			OnVillagerMentored.Invoke(newStudent);
		}
        #endregion

        #region Protected methods
        protected virtual void CheckStudentBecameAdult(AgeStepId newAgeStepId)
        {
            // Any age step at or beyond Adult ends the apprenticeship. The mentorship relation is
            // refreshed first because ChangeVillager(null) clears Villager, which this call needs.
            if (newAgeStepId >= AgeStepId.Adult)
            {
	            if (LinkedMentorSlot.Villager != null)
	            {
		            TPSingleton<TownManager>.Instance.SocialRelationOwner.RefreshMentorshipRelation(Villager, LinkedMentorSlot.Villager);
	            }
	            
	            // Clearing the slot also unsubscribes this handler from the villager's aging and
	            // resets the aspiration counter.
	            ChangeVillager(null);
            }
        }
		
		protected override void InitGaugeTime()
		{
			// With no student seated, both gauge targets keep their previous values.
			if(Villager == null)
				return;

			// The building's mentoring effects set the production target. The mentoring target
			// comes from the global student effect time.
			GaugeCompleteTime = Building.BuildingEffects.MentoringEffects.GetFinalTimeToProduce(this);
			MentoringGaugeCompleteTime = TPSingleton<TownManager>.Instance.MentoringOwner.Settings.StudentEffecsTime;
		}

		protected override void InitMentoringGaugeTime()
		{
			// Buildings without mentoring leave the mentoring target unchanged.
			if (!Building.HasMentoring)
				return;

			MentoringGaugeCompleteTime = TPSingleton<TownManager>.Instance.MentoringOwner.Settings.StudentEffecsTime;
		}

		protected override bool CanFillMentoringGauge()
		{
			return Building.IsBuilt && HasGauge && !IsLocked && Villager != null && Building.HasMentoring && LinkedMentorSlot != null && LinkedMentorSlot.Villager != null;
		}

        protected override void TriggerGaugeEffect()
        {
			Building.BuildingEffects.TriggerMentoringEffects(this);
		}

        protected override void TriggerMentoringGaugeEffect()
        {
            TPSingleton<TownManager>.Instance.MentoringOwner.StudentEffects.TriggerEffects(this);
        }

		protected override void UpdateMentoringGaugeTime(int daysPassed)
		{
			// The base update always runs; the aspiration counter below advances only while the
			// mentoring gauge can fill.
			base.UpdateMentoringGaugeTime(daysPassed);

			if (!CanFillMentoringGauge())
				return;

			AspirationEvolChancesGaugeTime += daysPassed;

			// Example: delay 365, counter 300, then 100 days pass, giving 400, so the chance
			// improves once and the counter returns to 0. The extra 35 days are dropped, and a
			// single jump of 1000 days still gives only one improvement.
			if (AspirationEvolChancesGaugeTime >= TPSingleton<TownManager>.Instance.MentoringOwner.Settings.AspirationEvolChancesIncrementationDelay)
			{
				// Only the first effect of this type in the building's list is used. If there is
				// none, the counter still resets below.
				IncreaseAspirationalTraitMentoringEffect refIncreaseAspirationalTraitEffect = (IncreaseAspirationalTraitMentoringEffect)Building.BuildingEffects.MentoringEffects.Effects.Where(x => x is IncreaseAspirationalTraitMentoringEffect).FirstOrDefault();

				if (refIncreaseAspirationalTraitEffect != null)
				{
					refIncreaseAspirationalTraitEffect.ImproveAspirationEvolChances(this);

					// Raised only when an effect actually changed the chance.
					OnAspirationEvolChancesChanged?.Invoke();
				}

				AspirationEvolChancesGaugeTime = 0;
			}
		}
		#endregion

		protected override void UnsubscribeOnRestart()
        {
			base.UnsubscribeOnRestart();

			// On restart the current student's aging subscription is dropped so the old villager
			// no longer calls back into this slot.
			if (Villager != null)
			{
				Villager.Identity.PhysicalIdentity.PhysicalAging.OnAgeStepChanged -= CheckStudentBecameAdult;
			}
		}

        #region Serialization

        public override void Deserialize(ISerializedData serializedData)
        {
			// The base class restores the common fields first. The cast requires data written by
			// this class's Serialize.
			base.Deserialize(serializedData);

			StudentSlotSerialized thisSerializedData = (StudentSlotSerialized)serializedData;

			AspirationEvolChancesGaugeTime = thisSerializedData.AspirationEvolChancesGaugeTime;
			AspirationEvolChancesRaw = thisSerializedData.AspirationEvolChancesRaw;
			AspirationEvolChancesBonus = thisSerializedData.AspirationEvolChancesBonus;
		}

        public override ISerializedData Serialize()
        {
			// The base worker slot fields are filled here directly, alongside the three aspiration
			// values.
			StudentSlotSerialized serializedData = new StudentSlotSerialized
			{
				IsLocked = IsLocked,
				VillagerId = Villager != null ? Villager.Id : null,
				Gauge = CurrentGaugeTime,
				MentoringGauge = CurrentMentoringGaugeTime,
				AspirationEvolChancesGaugeTime = AspirationEvolChancesGaugeTime,
				AspirationEvolChancesRaw = AspirationEvolChancesRaw,
				AspirationEvolChancesBonus = AspirationEvolChancesBonus
			};

			return serializedData;
        }

        public class StudentSlotSerialized : Run.Building.BuildingProduction.WorkerSlot.WorkerSlotSerialized
        {
            public int AspirationEvolChancesGaugeTime { get; set; }

            public float AspirationEvolChancesRaw { get; set; }

            public float AspirationEvolChancesBonus { get; set; }
        }
        #endregion
    }
}
