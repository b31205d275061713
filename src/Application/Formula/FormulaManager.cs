/*
 * Fills the named parameters of parsed formula expressions with numbers taken from the running
 * game. A single parser is created lazily on the manager instance, and AreParamsValid checks that
 * every parameter name in an expression is either listed in the inspector-set validIds or supplied
 * as a custom parameter. Each Find method walks the expression's parameter keys and overwrites the
 * Value of the names it recognises, leaving all other keys as they were, so several Find calls can
 * be applied to one expression, each filling its own group of names. The Constants class holds
 * those names, and GetRangeBonus maps a 0–1 ratio into a bonus range.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Framework.Expression;
using Framework;
using Kingdom.Run.Building.Mentoring;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using Kingdom.Run.Neighbourhood;
using Kingdom.Run.Resource;
using Kingdom.Run.Stat;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Class;
using Kingdom.Run.Villager.Trait.TraitEffect;
using Kingdom.Run.Building.BuildingProduction;
using Kingdom.Run.Building;
using Kingdom.Run.Couple;

namespace Kingdom.Application.Formula
{
    /// <summary>
    /// Everything here is static and reaches the shared Instance from the Manager base only for the
    /// parser and validIds, so the Find methods can be called without holding a reference to the
    /// manager.
    /// </summary>
    public class FormulaManager : Manager<FormulaManager>
    {
        /// <summary>
        /// Parameter names that AreParamsValid accepts without a custom parameter, filled through
        /// the Unity inspector because of SerializeField; the Find methods do not consult this
        /// list.
        /// </summary>
        [SerializeField] string[] validIds = null;

        /// <summary>
        /// Backing field for Parser, stored on the instance so every caller shares one parser.
        /// </summary>
        ExpressionParser parser = null;

        /// <summary>
        /// Creates the parser on first read and returns that same object on every later read, so no
        /// setup call is needed before parsing.
        /// </summary>
        public static ExpressionParser Parser
        {
            get
            {
                if (Instance.parser == null)
                    Instance.parser = new ExpressionParser();
                return Instance.parser;
            }
        }

        /// <summary>
        /// Returns false at the first parameter name found neither in validIds nor among the custom
        /// parameters' names, and true otherwise, including for an expression with no parameters.
        /// Example: parameters NbPop and X, validIds holding NbPop, and a custom parameter named X
        /// give true; the same call with customParameters left null gives false.
        /// </summary>
        public static bool AreParamsValid(Expression expression, List<Formula.CustomParameter> customParameters = null)
        {
            foreach (var param in expression.Parameters.Keys)
                if (!Array.Exists(Instance.validIds, (string id) => id == param))
                    if (customParameters == null || !customParameters.Select(parameter => parameter.Name).Contains(param))
                        return false;
            return true;
        }

        #region Parameters
        /// <summary>
        /// Replace any instance of expression word from BaseParameters global by fetched value
        /// </summary>
        public static void FindBuildingBaseProduction(Expression expression, int baseAmount)
        {
            // Both the resource base and the service base receive the same baseAmount; the default
            // arm writes each other parameter's own value back, so nothing else changes.
            foreach (string key in expression.Parameters.Keys)
                expression.Parameters[key].Value = key switch
                {
                    Constants.BuildingResourceBase => baseAmount,
                    Constants.ServiceBase => baseAmount,
                    _ => expression.Parameters[key].Value,
                };
        }

        /// <summary>
        /// The keys are distinct, so at most one branch fires per key. Skill1Bonus and its Range
        /// and Max variants are filled only when the slot holds a villager, while the all-workers
        /// sum is filled even for an empty slot. Example: bonusRange (0.8, 1.5) gives
        /// Skill1BonusRange 0.7 and Skill1BonusMax 1.5.
        /// </summary>
        public static void FindBuildingSkillBonus(Expression expression, WorkerSlot workerSlot, Vector2 bonusRange)
        {
            foreach (var key in expression.Parameters.Keys)
            {
                // With no villager this first test fails and the else-if still checks the
                // all-workers key, so an empty slot can still resolve MainWorkersΣSkillBonus.
                if (workerSlot.Villager != null && key == Constants.BuildingPrimarySkillBonus) // one villager
                    expression.Parameters[key].Value = workerSlot.Building.BuildingProfile.GetSkillBonus(workerSlot.Villager, bonusRange);

                else if (key == Constants.MainWorkersSkillBonusSum)
                    expression.Parameters[key].Value = workerSlot.Building.BuildingProfile.GetSkillBonus(workerSlot.Building.GetWorkers(), bonusRange);

                // Separate if rather than else-if; since its key differs from the ones above, it
                // cannot overwrite a value set earlier in the same pass.
                if (workerSlot.Villager != null && key == Constants.BuildingPrimarySkillBonusRange)
                    expression.Parameters[key].Value = bonusRange.y - bonusRange.x;

                if (workerSlot.Villager != null && key == Constants.BuildingPrimarySkillBonusMax)
                    expression.Parameters[key].Value = bonusRange.y;
            }
        }

        /// <summary>
        /// Fills per-building production data: the production attempt count, the worker count, base
        /// and minimum production times, morale and main-stat bonuses for this slot's villager or
        /// for all workers, noble attendee counts, and the ambiance bonus. Keys that need a
        /// NobleBuilding keep their prior value when the building is of another type, and
        /// AmbianceBonus becomes 0 when the building has no ambiance.
        /// </summary>
        public static void FindBuildingDatas(Expression expression, WorkerSlot workerSlot)
        {
            foreach (var key in expression.Parameters.Keys)
                expression.Parameters[key].Value = key switch
                {
                    //Time
                    Constants.BuildingProdCount => workerSlot.Building.BuildingEffects.TriedToProduceCount,
                    Constants.BuildingAllWorkersCount => workerSlot.Building.GetWorkers().Count(),
                    Constants.ProductionBaseTime => workerSlot.Building.BuildingEffects.ProductionsEffects.BaseTime,
                    Constants.ProductionMinBaseTime => TownManager.Instance.BuildingOwner.MinBaseTime, //Mentoring System

                    //Bonus
                    Constants.BuildingMoraleBonus => workerSlot.Building.BuildingProfile.GetMoraleBonus(workerSlot.Villager),
                    Constants.BuildingMainCaracBonus => workerSlot.Building.BuildingProfile.GetMainCaracBonus(workerSlot.Villager),
                    Constants.MainWorkersCaracBonusSum => workerSlot.Building.BuildingProfile.GetMainCaracBonus(workerSlot.Building.GetWorkers()),
                    Constants.MainWorkersMoraleBonusSum => workerSlot.Building.BuildingProfile.GetMoraleBonus(workerSlot.Building.GetWorkers()),
                    Constants.NobleBuildingAttendeesCount => (workerSlot.Building is NobleBuilding building) 
                                                                ? building.GetAttendees().Count 
                                                                : expression.Parameters[key].Value,
                    Constants.NobleBuildingAttendeesMaxCount => (workerSlot.Building is NobleBuilding building2)
                                                                ? building2.MaxAttendeesCount
                                                                : expression.Parameters[key].Value,
                    Constants.AmbianceBonus => (workerSlot.Building.BuildingAmbiance != null)
                                                ? (double)workerSlot.Building.BuildingAmbiance.FindAmbianceData() // get de l'effet.
                                                : (workerSlot.Building.BuildingAmbiance == null) 
                                                ? 0               
                                                : expression.Parameters[key].Value,

                    _ => expression.Parameters[key].Value,
                };
        }

        /// <summary>
        /// Takes a building rather than a worker slot; BaseTime and MinBaseTime resolve here
        /// exactly as in FindBuildingDatas, and the sympathy key takes the building's total
        /// sympathy.
        /// </summary>
        public static void FindAmbianceData(Expression expression, Run.Building.Building building)
        {
            foreach (var key in expression.Parameters.Keys)
               expression.Parameters[key].Value = key switch
               {
                   Constants.ProductionBaseTime => building.BuildingEffects.ProductionsEffects.BaseTime,
                   Constants.ProductionMinBaseTime => TownManager.Instance.BuildingOwner.MinBaseTime, //Mentoring System
                   Constants.WorkersIndicesSympathies => building.ComputeTotalSympathy(),
                   _ => expression.Parameters[key].Value,
               };
        }

        /// <summary>
        /// UpgradeProd and UpgradeProd1 both read the production upgrade at index 0, and
        /// UpgradeProd2 reads index 1; need, health impact and moral impact each come from their
        /// own upgrade entry as a percentage.
        /// </summary>
        public static void FindBuildingUpgradeDatas(Expression expression, WorkerSlot workerSlot)
        {
            foreach (var key in expression.Parameters.Keys)
                if (key == Constants.BuildingUpgradeProdMain)
                    expression.Parameters[key].Value = workerSlot.Building.BuildingUpgrades.GetProductionAtIndex(0).BoostProductionPercentage;
                else if (key == Constants.BuildingUpgradeProdSecondary)
                    expression.Parameters[key].Value = workerSlot.Building.BuildingUpgrades.GetProductionAtIndex(1).BoostProductionPercentage;
                else if (key == Constants.BuildingUpgradeProd)
                    expression.Parameters[key].Value = workerSlot.Building.BuildingUpgrades.GetProductionAtIndex(0).BoostProductionPercentage;
                else if (key == Constants.BuildingUpgradeNeed)
                    expression.Parameters[key].Value = workerSlot.Building.BuildingUpgrades.Need.ReduceNeedPercentage;
                else if (key == Constants.BuildingUpgradeHealthImpact)
                    expression.Parameters[key].Value = workerSlot.Building.BuildingUpgrades.HealthImpact.HealthImpactPercentage; 
                else if (key == Constants.BuildingUpgradeMoralImpact)
                    expression.Parameters[key].Value = workerSlot.Building.BuildingUpgrades.MoralImpact.MoralImpactPercentage; 
        }

        /// <summary>
        /// Returns early for an empty slot, leaving every parameter unchanged. The averages span
        /// all slots of the building and count an empty slot as 1, using the calling slot's work id
        /// for every villager. Example: three slots where two villagers give 1.2 and 1.4 and one
        /// slot is empty average to (1.2 + 1.4 + 1) / 3 = 1.2.
        /// </summary>
        public static void FindBuildingTraitBonus(Expression expression, WorkerSlot workerSlot)
        {
            if (workerSlot.Villager == null)
                return;
            foreach (var key in expression.Parameters.Keys)
                expression.Parameters[key].Value = key switch
                {
                    Constants.BuildingTraitProdBonus => workerSlot.Villager.PassiveBonus.GetProdSpeedBonus(workerSlot.LinkedWork.Id),
                    Constants.BuildingRelationTraitProdBonus => workerSlot.Villager.PassiveBonus.GetRelationProdSpeedBonus(workerSlot.LinkedWork.Id),
                    Constants.MainWorkersTraitBonusAverage =>
                            workerSlot.Building.BuildingSlots.Average(slot => slot.Villager != null ? slot.Villager.PassiveBonus.GetProdSpeedBonus(workerSlot.LinkedWork.Id) : 1),
                    Constants.MainWorkersRelationTraitBonusAverage =>
                            workerSlot.Building.BuildingSlots.Average(slot => slot.Villager != null ? slot.Villager.PassiveBonus.GetRelationProdSpeedBonus(workerSlot.LinkedWork.Id) : 1),
                    _ => expression.Parameters[key].Value,
                };
        }

        /// <summary>
        /// A null couple leaves every parameter unchanged; affection, affinity, love bonus, trait
        /// bonus and age multiplier are each read from the couple or computed by
        /// CoupleExpectBabyCalculation.
        /// </summary>
        public static void FindCoupleData(Expression expression, Run.Couple.Couple couple)
        {
            if (couple == null)
                return;
            foreach (var key in expression.Parameters.Keys)
                if (key == Constants.CoupleAffection)
                    expression.Parameters[key].Value = couple.CoupleAffection.GetAffection(false);
                else if (key == Constants.CoupleAffinity)
                    expression.Parameters[key].Value = couple.CoupleAffinity.GetAffinity();
                else if (key == Constants.CoupleLoveBonus)
                    expression.Parameters[key].Value = CoupleExpectBabyCalculation.GetCoupleLoveBonus(couple);
                else if (key == Constants.BabyTraitBonus)
                    expression.Parameters[key].Value = CoupleExpectBabyCalculation.GetCoupleExpectBabyChancesTraitsBonus(couple);
                else if (key == Constants.BabyAgeMultiplier)
                    expression.Parameters[key].Value = CoupleExpectBabyCalculation.GetCoupleAgeMalusMultiplier(couple);
        }

        /// <summary>
        /// Sets only the parameter named exactly keyWord; an expression without that name is left
        /// unchanged.
        /// </summary>
        public static void FindGeneralData(Expression expression, string keyWord, float amount)
        {
            foreach (var key in expression.Parameters.Keys)
                if (key == keyWord)
                    expression.Parameters[key].Value = amount;
        }

        /// <summary>
        /// Dictionary form of the overload above: each parameter whose name is a key receives its
        /// mapped amount, and names absent from the dictionary keep their value.
        /// </summary>
        public static void FindGeneralData(Expression expression, Dictionary<string, float> dicoKeywordAmount)
        {
            foreach (var key in expression.Parameters.Keys)
                if (dicoKeywordAmount.ContainsKey(key))
                    expression.Parameters[key].Value = dicoKeywordAmount[key];
        }

        /// <summary>
        /// LotNb adds one to the last house lot index, so a last index of 4 yields 5 lots. YearNb
        /// counts the starting year as year 1: a starting year of 10 and a current year of 12 give
        /// 3.
        /// </summary>
        public static void FindGenericTownParameters(Expression expression)
        {
            foreach (var key in expression.Parameters.Keys)
                expression.Parameters[key].Value = key switch
                {
                    Constants.PopulationCount => TownManager.Instance.VillagerOwner.LivingVillagers.Count,
                    Constants.HouseNb => TownManager.Instance.Road.Houses.Count,
                    Constants.LotNb => TownManager.Instance.Road.LastHouseLotIndex + 1,
                    Constants.YearNb => TimeManager.Instance.CurrentDate.Year - TimeManager.Instance.StartingYear + 1,
                    Constants.RecruitmentCount => NeighbourhoodManager.Instance.NeighbourRecruitment.UsesCount,
                    _ => expression.Parameters[key].Value,
                };    
        }

        /// <summary>
        /// Both trading counters are read from the neighbourhood's trading state at call time.
        /// </summary>
        public static void FindTradingParameters(Expression expression)
        {
            foreach (var key in expression.Parameters.Keys)
                if (key == Constants.NbTradingDeal)
                    expression.Parameters[key].Value = NeighbourhoodManager.Instance.NeighbourTrading.NbTradingDeal;
                else if (key == Constants.NbTradingCallUsed)
                    expression.Parameters[key].Value = NeighbourhoodManager.Instance.NeighbourTrading.NbTradingCallUsed;

        }

        /// <summary>
        /// A null health stat leaves the parameters unchanged; otherwise only the morale malus
        /// range key is filled.
        /// </summary>
        public static void FindHealthStatData(Expression expression, HealthStat healthStat)
        {
            if (healthStat == null)
                return;
            foreach (var key in expression.Parameters.Keys)
                if (key == Constants.MoraleStatRangeMalus)
                    expression.Parameters[key].Value = healthStat.GetMoraleMalus();
        }

        /// <summary>
        /// With no owner given, the town's resources are used. Any parameter whose name equals a
        /// resource id receives that resource's current amount, so formulas can refer to resources
        /// directly by id.
        /// </summary>
        public static void FindResources(Expression expression, ResourcesOwner resourcesOwner = null)
        {
            if (resourcesOwner == null)
                resourcesOwner = TownManager.Instance.ResourcesOwner;
            foreach (var key in expression.Parameters.Keys)
                if (Array.Exists(resourcesOwner.ResourceIds, id => id == key))
                    expression.Parameters[key].Value = resourcesOwner.GetResourceById(key).CurrentValue;
        }

        /// <summary>
        /// An empty id returns without writing. The base production always comes from the town's
        /// resources and is raised to at least 1, so a base of 0 yields 1 and a base of 3 stays 3.
        /// </summary>
        public static void FindResource(Expression expression, string resourceId = "")
        {
            if (resourceId == "")
                return;
            foreach (var key in expression.Parameters.Keys)
                if (key == Constants.ResourceBaseProd)
                    expression.Parameters[key].Value = Mathf.Max(1, TownManager.Instance.ResourcesOwner.GetResourceById(resourceId).ResourceProduction.CurrentBaseProd);
        }

        /// <summary>
        /// Any parameter whose name is a known stat id takes that owner's final stat value; a null
        /// owner leaves everything unchanged.
        /// </summary>
        public static void FindStats(Expression expression, StatsOwner statsOwner)
        {
            if (statsOwner == null)
                return;
            foreach (var key in expression.Parameters.Keys)
                if (StatsOwner.ExistingStatIds.Contains(key))
                    expression.Parameters[key].Value = statsOwner.GetStatById(key).GetFinalValue();
        }

        /// <summary>
        /// Looks up the owner's own stat carrying refStat's id, not refStat itself, then maps that
        /// stat's current ratio into bonusRange through GetStatRangeBonus.
        /// </summary>
        public static void FindStatRangeBonus(Expression expression, StatsOwner statsOwner, Stat refStat, Vector2 bonusRange)
        {
            foreach (var key in expression.Parameters.Keys)
                if (key == Constants.StatRangeBonus)
                    expression.Parameters[key].Value = GetStatRangeBonus(statsOwner.GetStatById(refStat.Id), bonusRange);

        }

        /// <summary>
        /// Returns early for an empty slot. The two trait keys resolve as in
        /// FindBuildingTraitBonus, and CharismaMentor reads the mentor's Charisma when this slot is
        /// a student slot linked to an occupied mentor slot, and otherwise the slot's own
        /// villager's Charisma.
        /// </summary>
        public static void FindMentorEffect(Expression expression, WorkerSlot workerSlot)
        {
            if (workerSlot.Villager == null)
                return;
            foreach (var key in expression.Parameters.Keys)
            {
                expression.Parameters[key].Value = key switch
                {
                    Constants.BuildingTraitProdBonus => workerSlot.Villager.PassiveBonus.GetProdSpeedBonus(workerSlot.LinkedWork.Id),
                    Constants.BuildingRelationTraitProdBonus => workerSlot.Villager.PassiveBonus.GetRelationProdSpeedBonus(workerSlot.LinkedWork.Id),
                    Constants.CharismaMentor => (workerSlot is StudentSlot studentSlot && studentSlot.LinkedMentorSlot is WorkerSlot mentorSlot && mentorSlot.Villager != null)
                                                    ? mentorSlot.Villager.StatsOwner.GetStatById("Charisma").GetFinalValue()
                                                    : workerSlot.Villager.StatsOwner.GetStatById("Charisma").GetFinalValue(),

                    _ => expression.Parameters[key].Value,
                };
            }
        }

        /// <summary>
        /// Resolves stat ids into final stat values the same way FindStats does; a null owner
        /// leaves everything unchanged.
        /// </summary>
        public static void FindAspirationEffect(Expression expression, StatsOwner statsOwner)
        {
            if (statsOwner == null)
                return;
            foreach (var key in expression.Parameters.Keys)
                if (StatsOwner.ExistingStatIds.Contains(key))
                    expression.Parameters[key].Value = statsOwner.GetStatById(key).GetFinalValue();
        }

        /// <summary>
        /// Copies the mentoring settings of the town into their matching parameters.
        /// </summary>
        public static void FindMentoringData(Expression expression)
        {
            foreach (var key in expression.Parameters.Keys)
                expression.Parameters[key].Value = key switch
                {
                    Constants.AspirationCap => TownManager.Instance.MentoringOwner.Settings.AspirationCap,
                    Constants.CharBonusMult => TownManager.Instance.MentoringOwner.Settings.CharBonusMult,
                    Constants.StartingAspirationChances => TownManager.Instance.MentoringOwner.Settings.StartingAspirationChances,
                    Constants.ExpoFactor => TownManager.Instance.MentoringOwner.Settings.ExpoFactor,
                    Constants.MaxBaseTime => TownManager.Instance.MentoringOwner.Settings.MaxBaseTime,
                    _ => expression.Parameters[key].Value,
                };
        }

        /// <summary>
        /// A null class counts every living villager; otherwise it counts the living villagers
        /// whose current class id equals the given class's id.
        /// </summary>
        public static void FindVillagersNbByClass(Expression expression, Class villagerClass)
        {
            foreach (var key in expression.Parameters.Keys)
                if (key == Constants.PopulationCountByClass)
                    if (villagerClass == null)
                        expression.Parameters[key].Value = TownManager.Instance.VillagerOwner.LivingVillagers.Count;
                    else
                        expression.Parameters[key].Value = TownManager.Instance.VillagerOwner.LivingVillagers
                                                                   .Where(aVillager => aVillager.ClassesOwner.CurrentClass.Id == villagerClass.Id)
                                                                   .ToArray().Length;
        }

        /// <summary>
        /// Clamps the ratio to 0–1 and then interpolates linearly from bonusRange.x to
        /// bonusRange.y. Example: range (0.5, 1.5) and ratio 0.3 give 0.5 + 1.0 * 0.3 = 0.8; a
        /// ratio of 1.7 is clamped to 1 and gives 1.5, and a negative ratio gives 0.5.
        /// </summary>
        public static float GetRangeBonus(float refValue, Vector2 bonusRange)
        {
            refValue = Mathf.Clamp01(refValue);
            var range = bonusRange.y - bonusRange.x;
            return bonusRange.x + range * refValue;
        }

        /// <summary>
        /// A null stat is treated as ratio 0, so the result is the lower bound bonusRange.x.
        /// </summary>
        public static float GetStatRangeBonus(Stat refStat, Vector2 bonusRange)
        {
            return GetRangeBonus(refStat != null ? refStat.GetCurrentRatio() : 0, bonusRange);
        }

        /// <summary>
        /// Writes nothing unless the slot is a student slot whose linked mentor slot holds a
        /// villager. The mentor and student stats use the stat ids chosen in the mentoring
        /// settings, while the skill keys use the building's primary skill for both villagers.
        /// </summary>
        public static void FindStudentSkillEffect(Expression expression, WorkerSlot workerSlot)
        {
            if (workerSlot is StudentSlot studentSlot && studentSlot.LinkedMentorSlot.Villager != null)
                foreach (var key in expression.Parameters.Keys)
                    expression.Parameters[key].Value = key switch
                    {
                        Constants.MentoringAspirationBonus => GetAspirationBonus(studentSlot, studentSlot.Building.BuildingProfile.BuildingPrimarySkill),
                        Constants.MentoringBaseTimeRatio => TownManager.Instance.MentoringOwner.Settings.GetPrimarySkillBaseTimeRatio(studentSlot),
                        Constants.MentoringMentorStat => studentSlot.LinkedMentorSlot.Villager.StatsOwner.GetStatById(TownManager.Instance.MentoringOwner.Settings.MentorCarac.Id).GetFinalValue(),
                        Constants.MentoringStudentStat => studentSlot.Villager.StatsOwner.GetStatById(TownManager.Instance.MentoringOwner.Settings.StudentCarac.Id).GetFinalValue(),
                        Constants.EducatedTraitStat => studentSlot.GetIntelligenceEducatedTraitBonus(),
                        Constants.MentoringMentorSkill => studentSlot.LinkedMentorSlot.Villager.StatsOwner.GetStatById(studentSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).GetFinalValue(),
                        Constants.MentoringStudentSkill => studentSlot.Villager.StatsOwner.GetStatById(studentSlot.Building.BuildingProfile.BuildingPrimarySkill.Id).GetFinalValue(),
                        Constants.MentoringWorkAbilityBonus => TownManager.Instance.MentoringOwner.Settings.GetMentorStarsAbilityBonus(studentSlot),
                        _ => expression.Parameters[key].Value,
                    };
        }

        /// <summary>
        /// Scans the student's traits in the order the Values collection yields them, and each
        /// trait's effects in array order, and returns the XP gain modifier of the first
        /// skill-learning effect that covers affectedStat. Later traits are never consulted once a
        /// match is found.
        /// </summary>
        public static float GetAspirationBonus(StudentSlot workerSlot, Stat affectedStat)
        {
            var i = 0;
            MentoringAffectSkillLearningEffect affectSkillLearningBehaviour = null;
            foreach (var trait in workerSlot.Villager.TraitsOwner.Traits.Values)
                if (trait.TraitEffects != null && trait.TraitEffects.Length > 0)
                {
                    // Resets the index for each trait so every effect array is scanned from its
                    // start.
                    i = 0;
                    while (i < trait.TraitEffects.Length)
                    {
                        if (trait.TraitEffects[i] is MentoringAffectSkillLearningEffect effect)
                        {
                            affectSkillLearningBehaviour = trait.TraitEffects[i] as MentoringAffectSkillLearningEffect;
                            if (affectSkillLearningBehaviour.HasSkill(affectedStat))
                                return affectSkillLearningBehaviour.GetXpGainModifier(affectedStat);
                        }
                        i++;
                    }
                }
            
            return 1; // If he has no traits that affect his aspiration, he has a bonus of 1
        }
        #endregion

        #region constant
        /// <summary>
        /// Global sorted value for formulas to use
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Each constant is a parameter name matched verbatim against expression keys, so
            /// formulas must use the string value rather than the constant's name, for example
            /// "Skill1Bonus" for BuildingPrimarySkillBonus.
            /// </summary>
            public const string BaseValue = "BaseValue";

            public const string BuildingMainCaracBonus = "CaracBonus";
            public const string BuildingMainCaracRatioBonus = "CaracRatioBonus";
            public const string BuildingMainCaracBonusRange = "CaracBonusRange";
            public const string BuildingMainCaracBonusMax = "CaracBonusMax";
            public const string BuildingMoraleBonus = "MoraleBonus";
            public const string BuildingPrimarySkillBonus = "Skill1Bonus";
            public const string BuildingPrimarySkillBonusRange = "Skill1BonusRange";
            public const string BuildingPrimarySkillBonusMax = "Skill1BonusMax";
            public const string BuildingResourceBase = "BaseResource";
            /// <summary>
            /// UpgradeProd resolves to the same index-0 production upgrade as UpgradeProd1 in
            /// FindBuildingUpgradeDatas.
            /// </summary>
            public const string BuildingUpgradeProd = "UpgradeProd";
            public const string BuildingUpgradeProdMain = "UpgradeProd1";
            public const string BuildingUpgradeProdSecondary = "UpgradeProd2";

            public const string BuildingUpgradeNeed = "UpgradeNeed";
            public const string BuildingUpgradeHealthImpact = "UpgradeHealthImpact";
            public const string BuildingUpgradeMoralImpact = "UpgradeMoralImpact";

            public const string BuildingTraitProdBonus = "TraitProdBonus";
            public const string BuildingRelationTraitProdBonus = "RelationTraitProdBonus";

            public const string DifficultyModifier = "Modifier";

            /// <summary>
            /// These names include the Σ character, which must be typed exactly in a formula for
            /// the key to match.
            /// </summary>
            public const string MainWorkersTraitBonusAverage = "MainWorkersΣTraitBonus";
            public const string MainWorkersRelationTraitBonusAverage = "MainWorkersΣRelationTraitBonus";
            public const string MainWorkersCaracBonusSum = "MainWorkersΣCaracBonus";
            public const string MainWorkersSkillBonusSum = "MainWorkersΣSkillBonus";
            public const string MainWorkersMoraleBonusSum = "MainWorkersΣMoraleBonus";

            /// <summary>
            /// NbUses takes the building's count of attempted productions, not its successful ones.
            /// </summary>
            public const string BuildingProdCount = "NbUses";
            public const string BuildingAllWorkersCount = "NbAllWorkers";
            /// <summary>
            /// Although the names say other workers, FindBuildingDatas fills these with a noble
            /// building's current attendee count and its maximum attendee count.
            /// </summary>
            public const string NobleBuildingAttendeesCount = "NbOtherWorkers";
            public const string NobleBuildingAttendeesMaxCount = "NbMaxOtherWorkers";

            public const string CoupleAffinity = "CoupleAffinity";
            public const string CoupleAffection = "CoupleAffection";
            public const string CoupleLoveBonus = "LoveBonus";
            public const string BabyTraitBonus = "BabyTraitBonus";
            public const string BabyAgeMultiplier = "BabyAgeMultiplier";


            public const string HouseNb = "HouseNb";
            /// <summary>
            /// Filled as the last house lot index plus one in FindGenericTownParameters.
            /// </summary>
            public const string LotNb = "LotNb";
            // Villager
            public const string MentoringAspirationBonus = "AspirationTraitBonus";
            public const string MentoringBaseTimeRatio = "BaseTimeRatio";
            public const string MentoringMentorStat = "MentorStat";
            public const string MentoringStudentStat = "StudentStat";
            public const string EducatedTraitStat = "EducatedTraitStat";
            public const string MentoringMentorSkill = "MentorSkill";
            public const string MentoringStudentSkill = "StudentSkill";
            public const string MentoringWorkAbilityBonus = "AbilityBonus";

            public const string PopulationCount = "NbPop";
            /// <summary>
            /// Resolved by FindVillagersNbByClass, where a null class makes it equal to NbPop.
            /// </summary>
            public const string PopulationCountByClass = "NbPopByClass";
            /// <summary>
            /// Shared by FindBuildingDatas and FindAmbianceData, which both read the building's
            /// production base time.
            /// </summary>
            public const string ProductionBaseTime = "BaseTime";
            public const string RecruitmentPrice = "RecruitPrice";
            public const string RecruitmentCount = "RecruitNbUses";
            public const string ResourceBaseMaxStock = "MaxStockBase";
            public const string ResourceCurrentMaxStock = "CurrentMaxStock";
            /// <summary>
            /// Filled by FindStatRangeBonus with the stat ratio mapped into the given bonus range.
            /// </summary>
            public const string StatRangeBonus = "RangeBonus";
            public const string TopicBaseWeight = "TopicBaseWeight";
            public const string TopicMatchedCondNb = "TopicMatchedCondNb";
            public const string YearNb = "YearNb";

            /// <summary>
            /// Filled by FindHealthStatData only when a health stat is supplied.
            /// </summary>
            public const string MoraleStatRangeMalus = "MoraleMalusRange";

            public const string VillagerBase = "BaseVillager";
            public const string OtherWorkerPickNb = "OtherWorkerPickNb";
            public const string ServiceBase = "BaseService";

            // ---------------- Mentoring Parameters & other aspiration ----------------
            public const string ProductionMinBaseTime = "MinBaseTime"; // temps minimum de production d'un métier
            public const string AspirationCap = "AspirationCap"; // Aspiration maximales autorisé par studentSlot		
            public const string StartingAspirationChances = "StartingAspirationChances"; // Aspiration de base associé aux étoiles de talent du mentor
            public const string MentorInfluence = "MentorInfluence"; // importance du choix du mentor pour l'évolution de l'aspiration
            /// <summary>
            /// Resolved by FindMentorEffect, falling back to the slot's own villager's Charisma
            /// when no occupied mentor slot is linked.
            /// </summary>
            public const string CharismaMentor = "CharismaMentor";
            public const string CharBonusMult = "CharBonusMult"; // Multiplicateur de bonus de charisme de l'élève
            public const string AspirationEvol = "AspirationEvol"; // Évolution de l'aspiration, associé aux étoiles de talent du mentor
            public const string ExpoFactor = "ExpoFactor";
            public const string MaxBaseTime = "MaxBaseTime";
            public const string ConstAspi = "ConstAspi";
            #endregion Mentoring Parameters

            /// <summary>
            /// Receives the building's total sympathy in FindAmbianceData.
            /// </summary>
            public const string WorkersIndicesSympathies = "WorkersΣIndicesSympathies";
            public const string AmbianceBonus = "AmbianceBonus";

            public const string NbTradingCallUsed = "NbTradingCallUsed";
            public const string NbTradingDeal = "NbTradingDeal";

            /// <summary>
            /// Always read from the town's resources in FindResource and never lower than 1.
            /// </summary>
            public const string ResourceBaseProd = "ResourceBaseProd";
        }
    }
}
