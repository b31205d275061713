/*
 * Extends a castle worker slot with a penalty for leaving it empty. While a villager works the
 * slot and the castle has production effects, gauge timing and effects come from the base worker
 * slot. While the slot is empty, the gauge runs on overrideBaseTimeEmptySlot, and each completion
 * takes penaltyResourceAmount from the town and raises OnPenaltyTriggered.
 * RefreshPenaltyConsumption keeps the town's expected consumption of that resource in line with
 * the slot state; it runs on castle construction and on every production refresh.
 */
using Kingdom.Run.Building.BuildingProduction.EffectData;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Resource;
using static Kingdom.Run.Resource.ResourceProduction;
using Kingdom.Run.Town;
using Kingdom.Run.Timing;
using System;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Building.Castle
{
    [Serializable]
    public abstract class CastleWorkerPenaltySlot : CastleWorkerSlot
    {
        /// <summary>
        /// Resource and amount removed each time an empty slot's gauge completes; null disables
        /// both the penalty consumption and the penalty effect.
        /// </summary>
        [SerializeField] protected ResourceAmount penaltyResourceAmount = null;
        
        [SerializeField] private TooltipComputationLinesInterpreter penaltyTooltipComputationLinesInterpreter = null;

        /// <summary>
        /// Gauge length used when the slot is empty, and the period that scales the consumption in
        /// GetPenaltyConsumption.
        /// </summary>
        [SerializeField, Range(0, 1000)]
        private int overrideBaseTimeEmptySlot = 30;

        public ProductionEffectData PenaltyProductionEffectData { get; protected set; }
        public ResourceAmount PenaltyResourceAmount => penaltyResourceAmount;

        /// <summary>
        /// on: OnPenaltyTriggered, invoker: CastleWorkerPenaltySlot, array<ResourceAmount>: lost resources with amount
        /// </summary>
        public static event Action<CastleWorkerPenaltySlot, ResourceAmount[]> OnPenaltyTriggered = (ratioSlot, aResourceAmounts) => { };

        public CastleWorkerPenaltySlot(Castle newBuilding) : base(newBuilding) { }

        /// <summary>
        /// refSlot must be a CastleWorkerPenaltySlot; the penalty amount and interpreter are
        /// assigned directly from it.
        /// </summary>
        public override void Copy(Villager.Slot.VillagerSlot refSlot)
        {
            base.Copy(refSlot);

            CastleWorkerPenaltySlot otherSlot = refSlot as CastleWorkerPenaltySlot;
            overrideBaseTimeEmptySlot = otherSlot.overrideBaseTimeEmptySlot;

            penaltyResourceAmount = otherSlot.penaltyResourceAmount;
            penaltyTooltipComputationLinesInterpreter = otherSlot.penaltyTooltipComputationLinesInterpreter;
        }

        /// <summary>
        /// Does not require a villager, so the gauge also fills in an empty slot, which is what
        /// drives the penalty.
        /// </summary>
        public override bool CanFillGauge()
        {
            return Building.IsBuilt && HasGauge && !IsLocked;
        }

        public override void Init()
        {
            base.Init();
            // Gauge time is set before the subscription and the effect data, so the slot starts
            // with the duration for its current occupant.
            InitGaugeTime();

            // TownManager or its castle may not exist yet when slots initialise, so the
            // subscription is skipped in that case.
            if(TPSingleton<TownManager>.Exist() && TPSingleton<TownManager>.Instance.BuildingOwner.Castle != null)
            {
                TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OnBuildingConstruction += RefreshPenaltyConsumption;
            }

            PenaltyProductionEffectData = GetPenaltyProductionEffectData();
        }

        /// <summary>
        /// The effect value is the negated amount, while BaseValue keeps the positive amount; an
        /// amount of 5 gives a value of -5 and a BaseValue of 5.
        /// </summary>
        protected ProductionEffectData GetPenaltyProductionEffectData() => new ResourceProductionEffectData(-PenaltyResourceAmount.Amount, PenaltyResourceAmount.Resource)
        {
            BaseValue = PenaltyResourceAmount.Amount,
            TooltipComputationLinesInterpreter = penaltyTooltipComputationLinesInterpreter,
        };

        /// <summary>
        /// Negates and rescales the penalty: baseVal is divided by overrideBaseTimeEmptySlot,
        /// multiplied by the year duration and rounded up, so a negative result rounds toward zero
        /// (-3.4 becomes -3). int.MinValue passes through as the sentinel.
        /// </summary>
        protected virtual int GetPenaltyConsumption(int baseVal)
        {
            if (baseVal == int.MinValue)
            {
                return baseVal;
            }

            return Mathf.CeilToInt(-baseVal / (float)overrideBaseTimeEmptySlot * TimeManager.Constants.YearDuration);
        }

        /// <summary>
        /// With a villager but no production effects, neither branch runs and GaugeCompleteTime
        /// keeps its previous value.
        /// </summary>
        protected override void InitGaugeTime()
        {
            if(Villager != null && Building.BuildingEffects.HasProdEffects)
            {
                base.InitGaugeTime();
            }
            else if (Villager == null)
            {
                GaugeCompleteTime = overrideBaseTimeEmptySlot;
            }
        }

        protected virtual void RefreshPenaltyConsumption()
        {
            if (penaltyResourceAmount == null)
            {
                return;
            }

            Resource.Resource penaltyResource = TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(penaltyResourceAmount.Resource.Id);
            if (penaltyResource != null)
            {
                // Consumption is registered only while the slot is empty and the gauge can fill;
                // otherwise int.MinValue, the same sentinel GetPenaltyConsumption passes through,
                // is set for this slot's CastleConso entry.
                if (Villager == null && CanFillGauge())
                {
                    penaltyResource.ChangeProduction(this, ResourceProductionType.CastleConso, GetPenaltyConsumption(PenaltyResourceAmount.Amount));
                }
                else
                {
                    penaltyResource.ChangeProduction(this, ResourceProductionType.CastleConso, int.MinValue);
                }
            }
        }

        protected override void RefreshResourceProductions()
        {
            base.RefreshResourceProductions();

            RefreshPenaltyConsumption();
        }

        /// <summary>
        /// Three cases: staffed with production effects runs the base effect, empty with a penalty
        /// takes the resource, and staffed without production effects does nothing.
        /// </summary>
        protected override void TriggerGaugeEffect()
        {
            if (Villager != null && Building.BuildingEffects.HasProdEffects)
            {
                base.TriggerGaugeEffect();
            }
            else if (Villager == null && penaltyResourceAmount != null)
            {
                TPSingleton<TownManager>.Instance.BuildingOwner.Log($"{this.GetType().Name} triggerd its penalty effect and tried to take {penaltyResourceAmount.Amount} {penaltyResourceAmount.Resource.Id}.", CLogLevel.Verbose);
                TPSingleton<TownManager>.Instance.ResourcesOwner.UseResource(penaltyResourceAmount.Resource.Id, penaltyResourceAmount.Amount);
                // The event receives a new ResourceAmount built from the configured resource and
                // amount.
                OnPenaltyTriggered(this, new ResourceAmount[] { new ResourceAmount(penaltyResourceAmount.Resource, penaltyResourceAmount.Amount) });
            }
        }

        protected override void UnsubscribeOnRestart()
        {
            base.UnsubscribeOnRestart();

            // Null checks cover the case where the town or its castle is gone by the time restart
            // cleanup runs.
            if(TPSingleton<TownManager>.Exist())
            {
                if(TPSingleton<TownManager>.Instance.BuildingOwner?.Castle != null)
                {
                    TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OnBuildingConstruction -= RefreshPenaltyConsumption;
                }
            }
        }
    }
}
