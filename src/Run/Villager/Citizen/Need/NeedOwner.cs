/*
 * Keeps one citizen's list of QuantifiedNeeds and per-resource amount bonuses, and keeps each
 * need's consumption registered on the town's matching resource. New needs come from the town's
 * need distribution, either through GetNewNeedForCitizen or from save data. AddNeed either adopts
 * a copy of the incoming need or rebases an existing entry, then writes its production.
 * UpdateNeeds runs the check of every need between a before and an after static event. Saving
 * stores only each need's resource id, and loading rebuilds needs from the distribution's
 * templates.
 */
using System;
using System.Collections.Generic;
using TPLib;
using TPLib.Log;
using UnityEngine;
using Framework.Save;
using static Kingdom.Run.Resource.ResourceProduction;
using Kingdom.Run.Town;
using Kingdom.Run.Resource;

//Class permettant de stocker les données liées aux besoins d'un Citizen et de les mettres à jour
namespace Kingdom.Run.Villager.Citizen.Need {
    public class NeedOwner : ISerializable {

        // Obtient le Citizen auquel le NeedOwner est lié
        public Citizen LinkedCitizen { get; set; }
        // Obtient la liste des besoins
        public List<QuantifiedNeed> QuantifiedNeeds { get; private set; } = new List<QuantifiedNeed>();
        /// <summary>
        /// Keyed by the needed resource's id, because QuantifiedNeed.FinalAmountNeeded looks
        /// bonuses up with need.ResourceNeeded.Id.
        /// </summary>
        public Dictionary<string, NeedBonus> NeedsBonus { get; private set; } = new Dictionary<string, NeedBonus>();
        /// <summary>
        /// The events start with an empty delegate, so invoking them never meets a null list.
        /// </summary>
        public event Action OnNewNeedAvailable = delegate { };
        public static event Action<QuantifiedNeed> OnNeedAdded = delegate { };
        public static event Action<NeedOwner> OnNeedsUpdated = delegate { };
        public static event Action<NeedOwner> OnBeforeNeedsUpdated = delegate { };

        public void AddNeedAmountBonus(string needId, int amountBonus) {
            if (!NeedsBonus.ContainsKey(needId)) NeedsBonus.Add(needId, new NeedBonus());
            // Bonuses add up: +2 then -1 leaves an AmountBonus of 1 for that id.
            NeedsBonus[needId].AmountBonus += amountBonus;
        }

        // Méthode permettant de supprimer la production / consommation des besoins
        public void DisableNeedsConsumption() {
            foreach (QuantifiedNeed quantifiedNeed in QuantifiedNeeds) {
                // Each need's Needs production entry on its resource, keyed by the QuantifiedNeed,
                // receives int.MinValue.
                TownManager.Instance.ResourcesOwner.GetResourceById(quantifiedNeed.Need.ResourceNeeded.Id).ChangeProduction( quantifiedNeed, ResourceProductionType.Needs, int.MinValue);
            }
        }

        /// <summary>
        /// Holds the last need returned by the distribution between the lookup and AddNeed.
        /// </summary>
        private QuantifiedNeed tempNeed = null;
        // Méthode permettant d'obtenir un nouveau besoin pour le citizen lié
        public void GetNewNeedForCitizen() {
            // A null result means no need fits the citizen's current level; it is logged as an
            // error instead of being added.
            tempNeed = TownManager.Instance.NeedLevelDistribution.GetNeedForCitizen(LinkedCitizen);
            if (tempNeed != null) {
                LinkedCitizen.Log($"GetNewNeedForCitizen {LinkedCitizen.Villager.Identity.FirstName} gain need {tempNeed.Need.ResourceNeeded.Id} for they are now level {LinkedCitizen.CurrentLevel}!");
                AddNeed(tempNeed);
            }
            else {
                LinkedCitizen.Log($"GetNewNeedForCitizen {LinkedCitizen.Villager.Identity.FirstName} can't have a need for their level {LinkedCitizen.CurrentLevel}...", CLogLevel.ERROR);
            }
        }

        // Méthode permettant d'ajouter un besoin lié à la liste
        public void AddNeed(QuantifiedNeed newQuantifiedNeed) {
            if (newQuantifiedNeed == null) return;

            // Needs are matched by Need reference, so AddNeed keeps at most one entry per Need.
            var quantifiedNeed = QuantifiedNeeds.Find(need => need.Need == newQuantifiedNeed.Need);
            if (quantifiedNeed == null) {
                quantifiedNeed = new QuantifiedNeed();
                // The incoming need is a template from the distribution; copying it keeps this
                // citizen's amounts and event handlers off the shared instance.
                quantifiedNeed.Copy(newQuantifiedNeed);
                quantifiedNeed.Init();
                // LinkedCitizen must be set before CreateUniqueIdentifier and before
                // FinalAmountNeeded below, because both read it.
                quantifiedNeed.LinkedCitizen = LinkedCitizen;
                QuantifiedNeeds.Add(quantifiedNeed);
                // Called after Add so that IndexOf returns this entry's position in the list.
                quantifiedNeed.CreateUniqueIdentifier(QuantifiedNeeds.IndexOf(quantifiedNeed));

                OnNewNeedAvailable?.Invoke();
                OnNeedAdded.Invoke(quantifiedNeed);
            }
            else {
                // The incoming entry's configured amount becomes the new base, and the
                // difficulty modifier is then applied to it.
                quantifiedNeed.ChangeBaseAmountNeeded(newQuantifiedNeed.AmountNeeded);
            }

            // Production is the negative final amount: a need of 3 with a bonus of 1 registers -4
            // on the resource.
            TownManager.Instance.ResourcesOwner.GetResourceById(
                    quantifiedNeed.Need.ResourceNeeded.Id)
                .ChangeProduction(
                    quantifiedNeed, 
                    ResourceProductionType.Needs,
                    quantifiedNeed.GetResourceProduction(-quantifiedNeed.FinalAmountNeeded));
        }

        // Methode permettant de verifier si un citizen a deja ce besoin
        public bool HasNeed(QuantifiedNeed quantifiedNeed) {
            for (int i = 0; i < QuantifiedNeeds.Count; i++) {
                // Uses the same Need-reference match as AddNeed.
                if (QuantifiedNeeds[i].Need == quantifiedNeed.Need) {
                    return true;
                }
            }
            return false;
        }

        // Methode permettant de recalculer la consommation des besoins après le refresh des données de la town
        public void RefreshNeedsConsumption() {
            foreach (QuantifiedNeed quantifiedNeed in QuantifiedNeeds) {
                // Rewrites every need's entry with its current final amount, which picks up bonus
                // changes.
                TownManager.Instance.ResourcesOwner.GetResourceById(
                        quantifiedNeed.Need.ResourceNeeded.Id)
                    .ChangeProduction(
                        quantifiedNeed,
                        ResourceProductionType.Needs,
                        quantifiedNeed.GetResourceProduction(-quantifiedNeed.FinalAmountNeeded));
            }
        }

        // Méthode permettant de mettre à jour l'état des besoins
        public void UpdateNeeds() {
            OnBeforeNeedsUpdated?.Invoke(this);

            // Needs are checked in list order, and each satisfied one spends town stock, so
            // earlier entries are served first when stock runs short.
            for (int i = 0; i < QuantifiedNeeds.Count; i++)
                QuantifiedNeeds[i].UpdateNeed ();

            OnNeedsUpdated?.Invoke (this);
        }
        public void Deserialize(ISerializedData serializedData) {
            NeedOwnerSerialized serializedNeedOwner = serializedData as NeedOwnerSerialized;

            //Get all the needs and find their corresponding quantifiedNeed
            for (int i = 0; i < serializedNeedOwner.QuantifiedNeedsSerialized.Length; i++) {
                QuantifiedNeed.QuantifiedNeedSerialized serializedQuantifiedNeed = serializedNeedOwner.QuantifiedNeedsSerialized[i];
                // Only the resource id is stored, so amounts come from the template's current
                // configuration and not from the save.
                QuantifiedNeed quantifiedNeed = TownManager.Instance.NeedLevelDistribution.GetNeedFromResourceId(serializedQuantifiedNeed.NeedResourceId);
                // Ids without a template are logged as warnings and skipped, so the loaded list
                // can be shorter than the saved one.
                if (quantifiedNeed != null) AddNeed(quantifiedNeed);
                else LinkedCitizen.LogWarning($"Quantified need with id {serializedQuantifiedNeed.NeedResourceId} not found when loading needs !");
            }
        }

        public ISerializedData Serialize() {
            QuantifiedNeed.QuantifiedNeedSerialized[] outputQuantifiedNeedsSerialized = new QuantifiedNeed.QuantifiedNeedSerialized[QuantifiedNeeds.Count];
            for (int i = 0; i < QuantifiedNeeds.Count; i++) {
                // Each entry holds only the need's resource id.
                outputQuantifiedNeedsSerialized[i] = QuantifiedNeeds[i].Serialize() as QuantifiedNeed.QuantifiedNeedSerialized;
            }

            NeedOwnerSerialized needOwnerSerialized = new NeedOwnerSerialized() {
                QuantifiedNeedsSerialized = outputQuantifiedNeedsSerialized
            };
            return needOwnerSerialized;
        }

        public class NeedOwnerSerialized : ISerializedData {
            public QuantifiedNeed.QuantifiedNeedSerialized[] QuantifiedNeedsSerialized { get; set; }

        }
    }
}
