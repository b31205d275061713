using System;
using System.Collections.Generic;
using System.Linq;
using Kingdom.Application.Generic;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Legacy;
using Sirenix.OdinInspector;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait 
{ 
    /// <summary>
    /// Configured picker for one trait sub-category. PickTraits fills a candidate pool, scores it
    /// by plain weight or by transmission from parents, then draws up to a random amount of traits
    /// from it. State is kept in fields between calls, so one instance must not run two picks at
    /// once.
    /// </summary>
    public class TraitsRandomPicker
    {
        /// <summary>
        /// Values are cast straight to Trait.EnumSubCategory, so their order must match that enum.
        /// </summary>
        public enum EnumSubCategory
        {
            Personnality,
            Congenital,
            Life,
            Aspiration,
            Work
        }

        public enum EnumWeight
        {
            Weight,
            BabyTransmission,
            TeenAdultTransmission
        }

        /// <summary>
        /// Inclusive on both ends: (1, 2) gives one or two traits.
        /// </summary>
        [SerializeField] private Vector2Int amountRange = new Vector2Int(1, 2);
        [SerializeField] private EnumSubCategory category;
        [SerializeField] private bool isDormant;




        private bool isPositive, wasAdopted;
        private int countParent;

        private EnumWeight weightType;

        private Trait fakeTrait;

        private int randomNeededValue;
        private int currentNeededValue;
        private List<Trait> tempList, remainingTraits;

        private int traitsAmount;

        private TraitsOwner traitsOwner;
        private int parentCount, skillAverage;
        private float totalAffection;
        private Relative genetic;

        public void PickTraits(TraitsOwner traitsOwner)
        {
            this.traitsOwner = traitsOwner;
            weightType = EnumWeight.Weight;
            // The picker is shared by every villager of the template, so the Relative is taken
            // from the villager picking now.
            genetic = traitsOwner.Villager.Legacy.Relative;
            // Life traits sit under their own category with no sub-category; the others are looked
            // up as Identity by sub-category. Each call returns fresh copies, so writing
            // TransmissionCoef or Level below leaves the settings lists untouched.
            if (category == EnumSubCategory.Life) tempList = TPSingleton<SettingsLinker>.Instance.TraitsSettings.GetListTrait(Trait.EnumCategory.Life, Trait.EnumSubCategory.None);
            else tempList = TPSingleton<SettingsLinker>.Instance.TraitsSettings.GetListTrait(Trait.EnumCategory.Identity, (Trait.EnumSubCategory)category);

            traitsOwner.Log($"Pick traits for {traitsOwner.Villager.Id}, origin : {this.traitsOwner.VillagerOrigin}, category : {category}, traitCount : {amountRange.x}-{amountRange.y}, dormant : {isDormant}, listCount : {tempList.Count}.");

            switch (category)
            {
                // Only teens and older born in town inherit personality; everyone else falls
                // through to plain weighted picking.
                case EnumSubCategory.Personnality:
                    //Choose a personnality for teen+ villager.
                    if (this.traitsOwner.VillagerOrigin != TraitsOwner.EnumVillagerOrigin.Birth || traitsOwner.Villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId < AgeStepId.Teen) break;

                    //Create luck for a trait to transmit.
                    weightType = EnumWeight.TeenAdultTransmission;
                    for (int i = 0; i < tempList.Count; i++)
                    {
                        //count how many parents has the same personnality.
                        parentCount = genetic.CountParentWithTrait(tempList[i], this.traitsOwner, true);

                        //setup affection to the coef.
                        totalAffection = 0;
                        // Affection is added only when a married couple exists and at least one
                        // parent carries this trait.
                        if (traitsOwner.Villager.Legacy.Relative.ParentOwner?.Family?.MarriedCouple != null && genetic.CheckIfOneParentHaveTrait(tempList[i]))
                        {
                            totalAffection = traitsOwner.Villager.Legacy.Relative.ParentOwner.Family.MarriedCouple.CoupleAffection.GetAffection();
                        }

                        // Example: Weight 2, two parents with the trait, ParentBoost 1, affection
                        // 0.6 gives (int)(1 + 2 + 2 + 0.6) = 5.
                        tempList[i].TransmissionCoef = (int)(1 + tempList[i].Weight + parentCount * TPSingleton<SettingsLinker>.Instance.TraitsSettings.ParentBoost + totalAffection);
                        
                        // Unlike the step above, this applies to every trait, carried by a parent
                        // or not. High affection favours positive traits and penalises negative
                        // ones; low affection does the reverse.
                        if (traitsOwner.Villager.Legacy.Relative.ParentOwner?.Family?.MarriedCouple != null)
                        {
                            if (traitsOwner.Villager.Legacy.Relative.ParentOwner.Family.MarriedCouple.CoupleAffection.GetAffection() >= TPSingleton<SettingsLinker>.Instance.TraitsSettings.ThresholdPositiveAffection)
                            {
                                tempList[i].TransmissionCoef += tempList[i].IsPositive ? TPSingleton<SettingsLinker>.Instance.TraitsSettings.ImpactPositiveTrait : -TPSingleton<SettingsLinker>.Instance.TraitsSettings.ImpactNegativeTrait;
                            }
                            else
                            {
                                tempList[i].TransmissionCoef += tempList[i].IsPositive ? -TPSingleton<SettingsLinker>.Instance.TraitsSettings.ImpactPositiveTrait : TPSingleton<SettingsLinker>.Instance.TraitsSettings.ImpactNegativeTrait;
                            }
                        }
                        traitsOwner.Log($"{traitsOwner.Villager.Id}, trait : {tempList[i].Id}, TransmissionCoef : {tempList[i].TransmissionCoef}, parentCount : {parentCount}, totalAffection : {totalAffection}, isPositive {tempList[i].IsPositive}.");
                    }
                    break;
                case EnumSubCategory.Congenital:
                    // External villagers first roll for having any congenital trait, then roll
                    // whether it is positive; CheckIfTraitValid later keeps only traits of that
                    // polarity.
                    if (this.traitsOwner.VillagerOrigin == TraitsOwner.EnumVillagerOrigin.ExternalVillager)
                    {
                        if (UnityEngine.Random.Range(0f, 1f) > TPSingleton<SettingsLinker>.Instance.TraitsSettings.ExternalEugenics)
                        {
                            traitsOwner.Log(traitsOwner.Villager.Id + "'s ExternalEugenics is not in their favor, no congenital trait.");
                            // Returning here skips picking entirely, so the villager gets no
                            // congenital trait.
                            return;
                        }

                        isPositive = UnityEngine.Random.Range(0f, 1f) <= TPSingleton<SettingsLinker>.Instance.TraitsSettings.ExternalGoodEugenics;
                    }
                    else if (this.traitsOwner.VillagerOrigin == TraitsOwner.EnumVillagerOrigin.Birth)
                    {
                        //setup weightType
                        weightType = EnumWeight.BabyTransmission;

                        //Get Adopted info
                        wasAdopted = traitsOwner.Villager.Legacy.Relative.HasBeenAdopted;

                        //Create luck for a trait to transmit.
                        for (int i = 0; i < tempList.Count; i++)
                        {
                            //count how many parents has the trait.
                            if (!wasAdopted)
                            {
                                // When adopted, parentCount keeps whatever value it held before,
                                // but it is then unused by the formula below.
                                parentCount = genetic.CountParentWithTrait(tempList[i], this.traitsOwner);
                            }

                            // Example: BaseCoef 1, ParentBoost 1, one parent carrying it gives 2;
                            // adopted children get BaseCoef only.
                            tempList[i].TransmissionCoef = (int)(TPSingleton<SettingsLinker>.Instance.TraitsSettings.BaseCoef + (wasAdopted ? 0 : parentCount * TPSingleton<SettingsLinker>.Instance.TraitsSettings.ParentBoost));
                        }
                    }
                    break;
                case EnumSubCategory.Aspiration:
                    //Verify if parents had the same aspiration.
                    if (this.traitsOwner.VillagerOrigin == TraitsOwner.EnumVillagerOrigin.Birth && genetic.CheckIfParentsHaveAspirationalWorks())
                    {
                        // With shareAspiration true only aspirations tied to the parents' works
                        // remain; with false only the unrelated ones remain.
                        bool shareAspiration = UnityEngine.Random.Range(0f, 1f) <= TPSingleton<SettingsLinker>.Instance.TraitsSettings.AspirationSharing;
                        // Walks backwards so RemoveAt does not skip the next element.
                        for (int i = tempList.Count - 1; i >= 0; i--)
                        {
                            if (genetic.CheckIfParentsWorksRelatedToTrait(tempList[i]) != shareAspiration) tempList.RemoveAt(i);
                        }
                    }

                    //Verify if the villager has any skill.
                    if (this.traitsOwner.VillagerOrigin != TraitsOwner.EnumVillagerOrigin.Birth || tempList.Count == 0)
                    {
                        Trait trait = TPSingleton<SettingsLinker>.Instance.TraitsSettings.AspirationTraitsSettings.GetAspirationTraitFromVillagerBestSkill(traitsOwner.Villager);
                        if (trait != null)
                        {
                            tempList.Clear();
                            tempList.Add(trait);
                        }
                        else
                        {
                            this.traitsOwner.LogWarning($"TraitsRandomPicker, aspiration trait couldn't be given using villager's skills");
                            // Falls back to the full, unfiltered aspiration list.
                            tempList = TPSingleton<SettingsLinker>.Instance.TraitsSettings.GetListTrait(Trait.EnumCategory.Identity, (Trait.EnumSubCategory)category);
                        }
                    }
                    break;
                case EnumSubCategory.Life:
                    // A life trait picked at teen age lasts until the villager reaches adulthood.
                    if (this.traitsOwner.VillagerOrigin == TraitsOwner.EnumVillagerOrigin.Birth && traitsOwner.Villager.Identity.PhysicalIdentity.PhysicalAging.CurrentStepId == AgeStepId.Teen)
                    {
                        for (int i = tempList.Count - 1; i >= 0; i--)
                        {
                            tempList[i].ChangeDurationToAge(AgeStepId.Adult);
                        }
                    }
                    break;
            }

            // Random.Range with ints excludes the max, hence the + 1.
            traitsAmount = UnityEngine.Random.Range(amountRange.x, amountRange.y + 1);

            remainingTraits = new List<Trait>();
            foreach (Trait trait in tempList)
            {
                if (CheckIfTraitValid(trait))
                {
                    remainingTraits.Add(trait);
                }
            }

            switch (weightType)
            {
                case EnumWeight.Weight:
                    ProcessWeightedTraits();
                    break;
                case EnumWeight.BabyTransmission:
                    ProcessBabyTransmissionTraits();
                    break;
                case EnumWeight.TeenAdultTransmission:
                    ProcessTeenAdultTransmissionTraits();
                    break;
            }
        }

        /// <summary>
        /// Draws by Weight without replacement until the amount is reached or the pool empties; a
        /// trait that cannot be added is dropped without using up the amount.
        /// </summary>
        private void ProcessWeightedTraits()
        {
            //Iterate over each trait.
            //Due to the removal of the chosen trait from the potential pool, we leave the choice between multiple traits if needed.
            //It also assure us that we pick the amount desired.
            while (remainingTraits.Count > 0 && traitsAmount > 0)
            {
                Trait traitPicked = null;
                //Validate if we still support the picked trait.
                remainingTraits = remainingTraits.FindAll((matchableTrait) => { return traitsOwner.CanAddTrait(matchableTrait); });

                //Set a number between 0 and the total weight of the potential pool.
                randomNeededValue = UnityEngine.Random.Range(0, GetTotalWeight(remainingTraits));
                currentNeededValue = 0;
                //Iterate over each potential traits.
                for (int i = 0; i < remainingTraits.Count; i++)
                {
                    // Cumulative walk: the picked trait is the last one added before the sum
                    // passes the roll. Example with weights 3, 2 and roll 3: sums 3 then 5, so the
                    // second trait is picked.
                    if (currentNeededValue > randomNeededValue)
                    {
                        break;
                    }
                    currentNeededValue += remainingTraits[i].Weight;
                    traitPicked = remainingTraits[i];
                }

                //Validate if the trait could be added to the Villager, Will be false if incompatible with another trait,
                //Already own this trait or is already dormant.
                if (traitPicked != null)
                {
                    if (traitsOwner.CanAddTrait(traitPicked))
                    {
                        traitsOwner.AddTraits(new Trait[] { traitPicked }, true, false, false);
                        if (!isDormant) traitsOwner.KeepTraitForJournal(traitPicked.NameLocaKey);
                        traitsAmount--;
                    }
                    remainingTraits.Remove(traitPicked);
                }
            }
        }

        /// <summary>
        /// Like weighted picking, but a placeholder trait competes in the draw; drawing it ends
        /// picking, so a baby can receive fewer traits than asked.
        /// </summary>
        private void ProcessBabyTransmissionTraits()
        {
            if (fakeTrait == null) fakeTrait = ScriptableObject.CreateInstance<Trait>();
            // The placeholder's chance starts at the average transmission of the real candidates.
            fakeTrait.TransmissionCoef = GetAverageTransmission(remainingTraits);
            //Iterate over each trait.
            //Due to the removal of the chosen trait from the potential pool, we leave the choice between multiple traits if needed.
            //It also assure us that we pick the amount desired.
            while (remainingTraits.Count > 0 && traitsAmount > 0)
            {
                Trait traitPicked = null;
                //Validate if we still support the picked trait.
                remainingTraits = remainingTraits.FindAll((matchableTrait) => { return traitsOwner.CanAddTrait(matchableTrait); });
                // The placeholder is added again every round because FindAll rebuilds the list
                // without it.
                remainingTraits.Add(fakeTrait);

                //Set a number between 0 and the total weight of the potential pool.
                randomNeededValue = UnityEngine.Random.Range(0, GetTotalTransmission(remainingTraits));
                currentNeededValue = 0;
                
                //Iterate over each potential traits.
                for (int i = 0; i < remainingTraits.Count; i++)
                {
                    if (currentNeededValue > randomNeededValue)
                    {
                        break;
                    }
                    currentNeededValue += remainingTraits[i].TransmissionCoef;
                    traitPicked = remainingTraits[i];
                }

                //Validate if the trait could be added to the Villager, Will be false if incompatible with another trait,
                //Already own this trait or is already dormant.
                if (traitPicked != null)
                {
                    traitsOwner.Log($"ProcessBabyTransmissionTraits, traitPicked : {traitPicked.Id}, transmissionCoef : {traitPicked.TransmissionCoef}, fake : {traitPicked == fakeTrait}");
                    if (traitPicked == fakeTrait)
                    {
                        break;
                    }

                    //Assign a level to the trait.
                    if (!wasAdopted)
                    {
                        // Counted for the picked trait itself: a trait no parent carries starts
                        // at level 1.
                        if (genetic.CountParentWithTrait(traitPicked, this.traitsOwner) == 0)
                        {
                            traitPicked.Level = 1;
                        }
                        else
                        {
                            // Parents' level average plus a coin-flip bonus of 0 or 1.
                            traitPicked.Level = GetAverageSkill(traitPicked) + (UnityEngine.Random.Range(0, 2) == 0 ? 0 : 1);
                        }
                    }
                    else
                    {
                        traitPicked.Level = 1;
                    }

                    if (traitsOwner.CanAddTrait(traitPicked))
                    {
                        traitsOwner.AddTraits(new Trait[] { traitPicked }, true, false, isDormant);
                        if (!isDormant) traitsOwner.KeepTraitForJournal(traitPicked.NameLocaKey);
                        traitsAmount--;

                        //increase the possibility to have another trait.
                        fakeTrait.TransmissionCoef = (int)(fakeTrait.TransmissionCoef * TPSingleton<SettingsLinker>.Instance.TraitsSettings.MultiplicatorCoef);
                    }
                    remainingTraits.Remove(traitPicked);
                }
            }
        }

        /// <summary>
        /// Same draw as weighted picking but scored by TransmissionCoef.
        /// </summary>
        private void ProcessTeenAdultTransmissionTraits()
        {
            //Iterate over each trait.
            //Due to the removal of the chosen trait from the potential pool, we leave the choice between multiple traits if needed.
            //It also assure us that we pick the amount desired.
            while (remainingTraits.Count > 0 && traitsAmount > 0)
            {
                Trait traitPicked = null;
                //Validate if we still support the picked trait.
                remainingTraits = remainingTraits.FindAll((matchableTrait) => { return traitsOwner.CanAddTrait(matchableTrait); });

                //Set a number between 0 and the total weight of the potential pool.
                randomNeededValue = UnityEngine.Random.Range(0, GetTotalTransmission(remainingTraits));
                currentNeededValue = 0;

                //Iterate over each potential traits.
                for (int i = 0; i < remainingTraits.Count; i++)
                {
                    if (currentNeededValue > randomNeededValue)
                    {
                        break;
                    }
                    currentNeededValue += remainingTraits[i].TransmissionCoef;
                    traitPicked = remainingTraits[i];
                }

                //Validate if the trait could be added to the Villager, Will be false if incompatible with another trait,
                //Already own this trait or is already dormant.
                if (traitPicked != null)
                {
                    if (traitsOwner.CanAddTrait(traitPicked))
                    {
                        traitsOwner.Log($"ProcessTeenAdultTransmissionTraits, traitPicked : {traitPicked.Id}, transmissionCoef : {traitPicked.TransmissionCoef}");
                        traitsOwner.AddTraits(new Trait[] { traitPicked }, true, false, false);
                        if (!isDormant) traitsOwner.KeepTraitForJournal(traitPicked.NameLocaKey);
                        traitsAmount--;
                    }
                    remainingTraits.Remove(traitPicked);
                }
            }
        }

        /// <summary>
        /// Decides which copied traits enter the pool before the draw.
        /// </summary>
        private bool CheckIfTraitValid(Trait trait)
        {
            //cannot own the same trait, canot have incompatible traits.
            if (!traitsOwner.CanAddTrait(trait)) return false;

            //have the same congenital personality
            if (category == EnumSubCategory.Congenital && traitsOwner.VillagerOrigin == TraitsOwner.EnumVillagerOrigin.ExternalVillager && isPositive != trait.IsPositive) return false;


            //have the same aspiration
            if (category == EnumSubCategory.Aspiration) return true;

            //have a weight
            if (weightType == EnumWeight.Weight && trait.Weight <= 0) return false;

            return true;
        }

        private int GetTotalWeight(List<Trait> traits)
        {
            int counter = 0;
            if (traits != null)
            {
                for (int i = 0; i < traits.Count; i++)
                {
                    if (traits[i].Weight > 0)
                        counter += traits[i].Weight;
                }
            }

            return counter;
        }

        private int GetTotalTransmission(List<Trait> traits)
        {
            int counter = 0;
            if (traits != null)
            {
                for (int i = 0; i < traits.Count; i++)
                {
                    if (traits[i].TransmissionCoef > 0)
                        counter += traits[i].TransmissionCoef;
                }
            }

            return counter;
        }

        private int GetAverageSkill(Trait trait)
        {
            skillAverage = 0;
            if (traitsOwner.Villager.Legacy.Relative.ParentOwner != null
                && traitsOwner.Villager.Legacy.Relative.ParentOwner.TraitsOwner.HasTrait(trait.Id))
            {
                skillAverage = traitsOwner.Villager.Legacy.Relative.ParentOwner.TraitsOwner.GetTrait(trait.Id).Level;
            }

            if (traitsOwner.Villager.Legacy.Relative.ParentPartner != null
                && traitsOwner.Villager.Legacy.Relative.ParentPartner.TraitsOwner.HasTrait(trait.Id))
            {
                if (skillAverage == 0)
                {
                    skillAverage = traitsOwner.Villager.Legacy.Relative.ParentPartner.TraitsOwner.GetTrait(trait.Id).Level;
                }
                else
                {
                    // Integer division after rounding: levels 2 and 3 give 5 / 2 = 2.
                    skillAverage = Mathf.RoundToInt(skillAverage + traitsOwner.Villager.Legacy.Relative.ParentPartner.TraitsOwner.GetTrait(trait.Id).Level) / 2;
                }
            }

            return skillAverage;
        }

        private int GetAverageTransmission(List<Trait> traits)
        {
            if (traits == null || traits.Count == 0) return 0;
            return GetTotalTransmission(traits) / traits.Count;
        }


    }
}
