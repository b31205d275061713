/*
 * A building's worker slot that fills a production gauge and a mentoring gauge as days pass, and
 * turns production effects into yearly resource amounts. Init subscribes upgrade level changes and
 * production condition changes to RefreshResourceProductions and creates the slot's ambiance.
 * ChangeVillager moves the primary skill stat subscription to the new villager and clears the old
 * villager's relation hooks before effects are refreshed. UnsubscribeOnRestart removes the
 * upgrade, condition and stat subscriptions. Each day update advances the base gauges first and
 * then the mentoring gauge, which triggers the town's mentor effects when it fills.
 */
using System;
using Framework.Expression;
using Framework.Save;
using Kingdom.Run.Building.Building_Production;
using Kingdom.Run.Building.BuildingUpgrade;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager;
using Sirenix.Serialization;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Building.BuildingProduction
{
    [Serializable]
    public class WorkerSlot : BuildingSlot, IResourceProducer, ISerializable
    {
        /// <summary>
        /// Snapshot of the named parameters and result of the time-to-produce expression, rebuilt
        /// by RefreshGaugeTimeData.
        /// </summary>
        public struct StockedGaugeTimeData
        {
            public float BaseTime { get; set; }
            public float CaracBonus { get; set; }
            public float MoraleBonus { get; set; }
            public float TraitProdBonus { get; set; }
            public float RelationTraitProdBonus { get; set; }
            public float AmbianceBonus { get; set; }
            public float FinalTime { get; set; }

            public StockedGaugeTimeData(Expression expression)
            {
                // BaseTime must be present and every parameter that is read must hold a Number;
                // the base time is rounded to the nearest integer, so 9.6 becomes 10.
                BaseTime = Mathf.RoundToInt((float)((Number)expression.Parameters["BaseTime"]).Value);

                // Each bonus prefers the single-worker parameter, falls back to the summed
                // main-workers parameter and is 0 when neither exists; the ambiance bonus has no
                // summed fallback.
                if (expression.Parameters.ContainsKey("CaracBonus"))
                {
                    CaracBonus = (float)((Number)expression.Parameters["CaracBonus"]).Value;
                }
                else if (expression.Parameters.ContainsKey("MainWorkersΣCaracBonus"))
                {
                    CaracBonus = (float)((Number)expression.Parameters["MainWorkersΣCaracBonus"]).Value;
                }
                else
                {
                    CaracBonus = 0f;
                }
                
                if (expression.Parameters.ContainsKey("MoraleBonus"))
                {
                    MoraleBonus = (float)((Number)expression.Parameters["MoraleBonus"]).Value;
                }
                else if (expression.Parameters.ContainsKey("MainWorkersΣMoraleBonus"))
                {
                    MoraleBonus = (float)((Number)expression.Parameters["MainWorkersΣMoraleBonus"]).Value;
                }
                else
                {
                    MoraleBonus = 0f;
                }
                
                if (expression.Parameters.ContainsKey("TraitProdBonus"))
                {
                    TraitProdBonus = (float)((Number)expression.Parameters["TraitProdBonus"]).Value;
                }
                else if (expression.Parameters.ContainsKey("MainWorkersΣTraitBonus"))
                {
                    TraitProdBonus = (float)((Number)expression.Parameters["MainWorkersΣTraitBonus"]).Value;
                }
                else
                {
                    TraitProdBonus = 0f;
                }
                
                if (expression.Parameters.ContainsKey("RelationTraitProdBonus"))
                {
                    RelationTraitProdBonus = (float)((Number)expression.Parameters["RelationTraitProdBonus"]).Value;
                }
                else if (expression.Parameters.ContainsKey("MainWorkersΣRelationTraitBonus"))
                {
                    RelationTraitProdBonus = (float)((Number)expression.Parameters["MainWorkersΣRelationTraitBonus"]).Value;
                }
                else
                {
                    RelationTraitProdBonus = 0f;
                }
                
                if (expression.Parameters.ContainsKey("AmbianceBonus"))
                {
                    AmbianceBonus = (float)((Number)expression.Parameters["AmbianceBonus"]).Value;
                }
                else
                {
                    AmbianceBonus = 0f;
                }

                // The result is truncated toward zero, so 12.7 gives 12 and -3.4 gives -3; a NaN
                // or infinite value makes the decimal conversion throw.
                FinalTime = (int)decimal.Truncate(Convert.ToDecimal((float)expression.Value));
            }
        }
        
        public UniqueIdentifier UniqueId { get; set; }
        public int CurrentMentoringGaugeTime { get; protected set; }
        public int MentoringGaugeCompleteTime { get; protected set; }
        public StockedGaugeTimeData GaugeTimeData { get; set; }
        public WorkerSlotAmbiance WorkerSlotAmbiance { get; protected set; }

        public WorkerSlot(Building newBuilding) : base(newBuilding)
        {
        }

        public override BuildingSlot CreateInstance(Building building)
        {
            return new WorkerSlot(building);
        }

        public void CreateUniqueIdentifier(int index)
        {
            UniqueId = new UniqueIdentifier("WorkerSlot_", index, Building.Id);
        }

        /// <summary>
        /// Turns a per-cycle amount into a yearly one: baseVal divided by this slot's final time to
        /// produce, times the year duration, rounded up. With a final time of 10 and a year of 40,
        /// a baseVal of 3 gives 12.
        /// </summary>
        public int GetResourceProduction(int baseVal)
        {
            // Int32.MinValue is returned as it is instead of being scaled.
            if (baseVal == Int32.MinValue)
            {
                return baseVal;
            }

            float resourceProductionPerYear = ((float)baseVal / (float)Building.BuildingEffects.ProductionsEffects.GetFinalTimeToProduce(this)) * TimeManager.Constants.YearDuration;

            int computedResourceProduction = 0;
            // Stops a nonzero rate from showing as zero: -1 over 100 days with a year of 40 is
            // -0.4, whose ceiling is 0, so -1 is returned instead.
            if ((resourceProductionPerYear != 0) && (Mathf.CeilToInt(resourceProductionPerYear) == 0))
            {
                computedResourceProduction = (resourceProductionPerYear > 0) ? 1 : -1;
            }
            else
            {
                computedResourceProduction = Mathf.CeilToInt(resourceProductionPerYear);
            }

            return computedResourceProduction;
        }

        public override void Lock()
        {
            // After the base lock, this slot's production effects are removed from the building.
            base.Lock();
            Building.BuildingEffects.RemoveProductionEffects(this);
        }

        public override void ChangeVillager(Villager.Villager newVillager)
        {
            // Old subscriptions must be removed before base.ChangeVillager replaces Villager,
            // because after that the old villager can no longer be reached through it.
            if (Villager != null)
            {
                Villager.StatsOwner.GetStatById(Building.BuildingProfile.BuildingPrimarySkill.Id).OnStatChanged -= RefreshResourceProductions;
                // These handlers belong to WorkerSlotAmbiance, so Init must have created it before
                // an occupied slot changes villager.
                Villager.SocialRelations.OnNewRelationCreated -= WorkerSlotAmbiance.RefreshColleagueRelations;
                Villager.SocialRelations.OnRelationRemoved -= WorkerSlotAmbiance.RefreshColleagueRelations;
                Villager.SocialRelations.OnRelationEvolved -= WorkerSlotAmbiance.RefreshColleagueRelations;

                // Student slots skip the colleague relation removal, and the null check also
                // covers buildings without ambiance.
                if (Building.BuildingAmbiance != null && (!(this is Mentoring.StudentSlot)))
                {
                    Building.BuildingAmbiance.RemoveVillagerFromColleaguesRelation(Villager);
                }
            }

            base.ChangeVillager(newVillager);

            if (Villager != null)
            {
                Villager.StatsOwner.GetStatById(Building.BuildingProfile.BuildingPrimarySkill.Id).OnStatChanged += RefreshResourceProductions;
            }

            // Runs even when the slot is emptied, so conditions and production effects match the
            // new occupant or the lack of one.
            RefreshResourceProductions();
        }

        protected virtual void RefreshResourceProductions()
        {
            // Conditions are refreshed first, so the production effect refresh runs after this
            // slot's condition state has been updated.
            if (Building.BuildingEffects.HasConditions)
            {
                RefreshConditionEffects();
            }

            RefreshProductionEffects();
        }

        protected override void InitAllGaugesCurrentTime()
        {
            base.InitAllGaugesCurrentTime();
            
            // The mentoring gauge restarts at zero together with the base gauges.
            CurrentMentoringGaugeTime = 0;
        }

        protected override void InitAllGaugesTime()
        {
            base.InitAllGaugesTime();
            
            InitMentoringGaugeTime();
        }

        protected override void InitGaugeTime()
        {
            // With no villager or no production effects, GaugeCompleteTime and GaugeTimeData keep
            // their previous values.
            if ((Villager == null) || !Building.BuildingEffects.HasProdEffects)
            {
                return;
            }
            
            GaugeCompleteTime = Building.BuildingEffects.ProductionsEffects.GetFinalTimeToProduce(this);
            RefreshGaugeTimeData();
        }

        public override bool CanFillGauge()
        {
            // Production needs the base checks, an occupant, production effects the building can
            // trigger now, and either no conditions or conditions met for this slot.
            return base.CanFillGauge()
                   && (Villager != null)
                   && Building.BuildingEffects.HasProdEffects
                   && Building.BuildingEffects.ProductionsEffects.CanTriggerProductionEffects()
                   && (!Building.BuildingEffects.HasConditions || Building.BuildingEffects.ProductionsEffects.ProductionConditions.CanProduce(this));
        }

        public void RefreshGaugeTimeData()
        {
            // Rebuilt from the building's current time-to-produce expression each time the gauge
            // time is set up.
            GaugeTimeData = new StockedGaugeTimeData(Building.BuildingEffects.ProductionsEffects.TimeToProduceFormula.Expression);
        }

        protected override void CheckVillagerRemoved()
        {
            Building.BuildingEffects.RemoveProductionEffects(this);
        }

        public override void Init()
        {
            base.Init();

            if (Building.BuildingUpgrades.HasUpgrades)
            {
                foreach (var upgrade in Building.BuildingUpgrades.Upgrades)
                {
                    upgrade.Value.OnCurrentLevelChanged += RefreshResourceProductions;
                }
            }
            
            if (Building.BuildingEffects.HasConditions)
            {
                Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged += RefreshResourceProductions;
            }

            // The ambiance object is created once and reused by later Init calls, but its own Init
            // runs every time; the OnVillagerChanged hook then keeps colleague relations
            // refreshed.
            WorkerSlotAmbiance ??= new WorkerSlotAmbiance();
            WorkerSlotAmbiance.Init(this);
            OnVillagerChanged += WorkerSlotAmbiance.RefreshAllColleagueRelations;
        }

        private void RefreshConditionEffects()
        {
            Building.BuildingEffects.ProductionsEffects.ProductionConditions.RefreshConditions(this);
        }

        private void RefreshProductionEffects()
        {
            Building.BuildingEffects.ProductionsEffects.RefreshProductionEffects(this);
        }

        protected override void TriggerGaugeEffect()
        {
            Building.BuildingEffects.TriggerProductionEffects(this);
        }

        /// <summary>
        /// Removes the upgrade and condition subscriptions made by Init and the current villager's
        /// stat subscription made by ChangeVillager.
        /// </summary>
        protected override void UnsubscribeOnRestart()
        {
            base.UnsubscribeOnRestart();
            
            if (Building.BuildingUpgrades.HasUpgrades)
            {
                foreach (var upgrade in Building.BuildingUpgrades.Upgrades)
                {
                    upgrade.Value.OnCurrentLevelChanged -= RefreshResourceProductions;
                }
            }
            
            if (Building.BuildingEffects.HasConditions)
            {
                Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged -= RefreshResourceProductions;
            }

            if (Villager != null)
            {
                Villager.StatsOwner.GetStatById(Building.BuildingProfile.BuildingPrimarySkill.Id).OnStatChanged -= RefreshResourceProductions;
            }
        }

        protected virtual bool CanFillMentoringGauge()
        {
            // Calls base.CanFillGauge rather than this class's override, so production conditions
            // and effects do not block mentoring; it needs an occupant, mentoring on the building
            // and an active student in this slot's student group.
            return base.CanFillGauge()
                   && (Villager != null)
                   && Building.HasMentoring
                   && Building.GetStudentSlotGroup(this).HasActiveStudent;
        }

        protected virtual void InitMentoringGaugeTime()
        {
            if (!Building.HasMentoring)
            {
                return;
            }

            // The completion time is read from the town's mentoring settings, so each cycle picks
            // up the current setting.
            MentoringGaugeCompleteTime = TownManager.Instance.MentoringOwner.Settings.MentorEffectsTime;
        }

        protected virtual void TriggerMentoringGaugeEffect()
        {
            if (!Building.HasMentoring)
            {
                return;
            }

            TownManager.Instance.MentoringOwner.MentorEffects.TriggerEffects(this);
        }

        protected virtual void UpdateMentoringGaugeTime(int daysPassed)
        {
            // Leftover days carry over: with a completion time of 10, a gauge at 8 plus 5 days
            // triggers once and keeps 3. Only one trigger happens per call, so 25 days from 0
            // leaves 15 for the next call.
            if (!CanFillMentoringGauge())
            {
                return;
            }
            
            CurrentMentoringGaugeTime += daysPassed;
            
            if (CurrentMentoringGaugeTime >= MentoringGaugeCompleteTime)
            {
                TriggerMentoringGaugeEffect();
                CurrentMentoringGaugeTime -= MentoringGaugeCompleteTime;
                InitMentoringGaugeTime();
            }
        }
        
        protected override void UpdateAllGaugesTime(int daysPassed)
        {
            // The base gauges advance before the mentoring gauge.
            base.UpdateAllGaugesTime(daysPassed);

            UpdateMentoringGaugeTime(daysPassed);
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            base.Deserialize(serializedData);
            
            // Expects the WorkerSlotSerialized shape that Serialize produces.
            var ws = serializedData as WorkerSlotSerialized;
            CurrentMentoringGaugeTime = ws.MentoringGauge;
        }

        public override ISerializedData Serialize()
        {
            // An empty slot stores a null villager id.
            return new WorkerSlotSerialized 
            { 
                IsLocked = IsLocked,
                VillagerId = (Villager != null) ? Villager.Id : null,
                Gauge = CurrentGaugeTime,
                MentoringGauge = CurrentMentoringGaugeTime
            };
        }

        public class WorkerSlotSerialized : BuildingSlotSerialized
        {
            public int MentoringGauge { get; set; }
        }
    }
}
