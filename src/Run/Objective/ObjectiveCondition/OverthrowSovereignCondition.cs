/*
 * Counts sovereign overthrows reported by the town castle and treats the condition as met once
 * that count reaches a configured target. RegisterEvents and UnregisterEvents attach and detach
 * SovereignOverthrown on the castle's OnSovereignOverthrown event. Each event raises the counter,
 * logs progress and asks for a re-evaluation through UpdateConditionProgress, which relies on
 * CheckConditionMet. Serialize and Deserialize carry the counter and the met flag across saves.
 */
using Framework.Save;
using Kingdom.Run.Town;
using Newtonsoft.Json;
using System;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    /// <summary>
    /// This <see cref="ObjectiveCondition"/> checks if the Sovereign has been overthrown.
    /// </summary>
    [System.Serializable]
    public class OverthrowSovereignCondition : ObjectiveCondition, ISerializable
    {
        [UnityEngine.SerializeField]
        private int amountOfOverthrow = default;

        private int currentAmountOfOverthrow = default;

        protected override bool CheckConditionMet()
        {
            return currentAmountOfOverthrow >= amountOfOverthrow;
        }

        protected override void RegisterEvents()
        {
            TownManager.Instance.BuildingOwner.Castle.OnSovereignOverthrown += this.SovereignOverthrown;
        }

        protected override void UnregisterEvents()
        {
            TownManager.Instance.BuildingOwner.Castle.OnSovereignOverthrown -= this.SovereignOverthrown;
        }

        private void SovereignOverthrown()
        {
            if (this.IsConditionMet)
                return;

            this.currentAmountOfOverthrow++;

            this.LinkedObjective.Owner.Log($"Achievement/Objective : {this.LinkedObjective.Id}, New Sovereign overthrown, progression : {this.currentAmountOfOverthrow}/{this.amountOfOverthrow}");

            this.UpdateConditionProgress();
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            // Data of any other type is ignored, leaving the counter and the met flag untouched.
            if (serializedData is not OverthrowSovereignConditionSerialized overthrowCondition)
                return;

            this.IsConditionMet = overthrowCondition.IsConditionMet;
            // The counter is restored only while the condition is unmet; once it is met,
            // SovereignOverthrown returns early, so the count no longer matters.
            if (!this.IsConditionMet)
                this.currentAmountOfOverthrow = overthrowCondition.SavedAmountOfOverthrow;
        }

        public override ISerializedData Serialize()
        {
            return new OverthrowSovereignConditionSerialized
            {
                SavedAmountOfOverthrow = this.currentAmountOfOverthrow,
                IsConditionMet = this.IsConditionMet
            };
        }

        public class OverthrowSovereignConditionSerialized : ObjectiveConditionSerialized
        {
            public int SavedAmountOfOverthrow { get; set; }
        }
    }
}
