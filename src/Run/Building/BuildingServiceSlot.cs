/*
 * A worker slot that reapplies its building's service effects whenever its villager changes, and
 * also whenever the building's production conditions report a change. Init hooks the conditions
 * event together with a restart handler that unhooks both again. A locked slot applies nothing.
 */
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Villager;
using System;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Building
{
    [Serializable]
    public class BuildingServiceSlot : WorkerSlot, ISerializable
    {
        public BuildingServiceSlot(Building newBuilding) : base(newBuilding)
        {
        }

        public override BuildingSlot CreateInstance(Building building)
        {
            return new BuildingServiceSlot(building);
        }

        public override void ChangeVillager(Villager.Villager newVillager)
        {
            base.ChangeVillager(newVillager);

            this.ApplyServiceEffect();
        }

        public override void Init()
        {
            base.Init();

            // Only buildings with conditions get these hooks; CheckOnRestart removes both of them,
            // so each Init is undone by one restart.
            if(Building.BuildingEffects.HasConditions)
            {
                this.Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged += ApplyServiceEffect;
                SceneLoader.Instance.OnRestart += CheckOnRestart;
            }
        }

        protected override void TriggerGaugeEffect()
        {
            base.TriggerGaugeEffect();

            if(Building.BuildingEffects.HasConditions)
            {
                // Raising the conditions event here runs ApplyServiceEffect again through the
                // subscription made in Init.
                this.Building.BuildingEffects.ProductionsEffects.ProductionConditions.TriggerOnCanProduceChanged();
            }
        }

        private void CheckOnRestart()
        {
            SceneLoader.Instance.OnRestart -= CheckOnRestart;
            this.Building.BuildingEffects.ProductionsEffects.ProductionConditions.OnCanProduceChanged -= ApplyServiceEffect;
        }

        private void ApplyServiceEffect()
        {
            if(!this.IsLocked)
            {
                this.Building.BuildingEffects.TriggerServiceEffects(this, false);
            }
        }
    }
}
