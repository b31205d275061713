/*
 * Abstract base for one effect that a building's production can have. Subclasses supply an id, a
 * localized description, tooltip lines, save data and lifecycle hooks. The owning
 * BuildingProductionEffects sets the back-reference and calls Init, then calls Trigger, Refresh
 * and Remove. Those calls pass a flag that says whether the production conditions were met.
 */
using System;
using Framework.Expression;
using Framework.Save;
using FMODUnity;
using Kingdom.Application.Formula;
using Kingdom.Application.Generic.Tooltip;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using GenericTooltipSystem = Kingdom.Application.Generic.Tooltip.GenericTooltipSystem;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
using Kingdom.Run.Building.BuildingPopup.Tooltip;
using Kingdom.Run.Stat;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Class;
using TPLib;
using TPLib.Localization;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingProduction
{
    [Serializable]
    public abstract class BuildingProductionEffect : ISerializable
    {
        /// <summary>
        /// Base type for each subclass's save data; the owner casts Serialize results to it with
        /// "as", so any other type is stored as null.
        /// </summary>
        public abstract class BuildingProdEffectSerialized : ISerializedData
        {

        }

        public abstract string Id { get; }
        public abstract string DescriptionLoca { get; }

        public BuildingProductionEffects BuildingProductionEffects { get; set; }

        /// <summary>
        /// E.g. Id "DecreaseStat" gives the key "Building_Effect_Description_DecreaseStat".
        /// </summary>
        protected string DescriptionKey => "Building_Effect_Description_" + Id;



        protected BuildingProductionEffect()
        {
        }



        public abstract bool CanTriggerEffect();

        public abstract void EnableEffect();

        public abstract GenericTooltipSystem.TooltipClientInterfaces.ImportanceString[] GetTooltipComputationLocaLine(
            WorkerSlot workerSlot);

        public abstract void Init();

        /// <summary>
        /// conditionsHaveBeenMet comes from a check that does not apply the conditions.
        /// </summary>
        public abstract void RefreshEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet);

        public abstract void RemoveEffect(WorkerSlot oldWorkerSlot);

        /// <summary>
        /// conditionsHaveBeenMet is shared by all effects of one trigger; each effect decides what
        /// to do when it is false.
        /// </summary>
        public abstract void TriggerEffect(WorkerSlot workerSlot, bool conditionsHaveBeenMet);



        #region Serialization

        public abstract void Deserialize(ISerializedData serializedData);

        public abstract ISerializedData Serialize();

        #endregion
    }
}
