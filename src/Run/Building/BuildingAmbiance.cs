/*
 * Keeps a building's ambiance: a stored value for each pair of colleagues, derived from the
 * production bonus of their relation's current trait, and a formula whose result is mapped to a
 * state through two limits. A building clones the authored asset with CreateInstance and Copy,
 * then calls Init, which initialises the formula and links the building. StockRelation,
 * RemoveRelation and RemoveVillagerFromColleaguesRelation change the stored pairs and raise
 * OnAmbianceChanged. FindAmbianceData evaluates the formula for the linked building and keeps
 * three of its parameters in AmbianceData.
 */
namespace Kingdom.Run.Building {

    using System.Collections.Generic;
    using System.Linq;

    using Framework.Expression;
    
    using Kingdom.Application.Formula;
    using Kingdom.Run.Building.BuildingPopup.Tooltip;
    using Kingdom.Run.Villager;
    using Kingdom.Run.Villager.SocialRelation;
    using Kingdom.Run.Villager.Trait;
    using Kingdom.Run.Villager.Trait.TraitEffect;

    using Sirenix.OdinInspector;

    using UnityEngine;
    using Kingdom.Run.Building.Mentoring;

    [CreateAssetMenu(fileName = "Ambiance", menuName = "Kingdom/Building/Ambiance")]
    public class BuildingAmbiance : SerializedScriptableObject {

        #region Subs classes.
        /// <summary>
        /// Reads three named parameters from an evaluated expression and rounds each to a whole
        /// number, though they are stored as floats; 2.6 becomes 3.
        /// </summary>
        public struct StockedAmbianceData {
            public StockedAmbianceData(Framework.Expression.Expression expression) {
                // Each parameter must exist in the expression and hold a Number, or the cast and
                // lookup fail.
                BaseTime = Mathf.RoundToInt((float)((Number)expression.Parameters["BaseTime"]).Value);
                BaseValue = Mathf.RoundToInt((float)((Number)expression.Parameters["BaseValue"]).Value);
                SympathiesIndices = Mathf.RoundToInt((float)((Number)expression.Parameters["WorkersΣIndicesSympathies"]).Value);
            }

            public float BaseTime {
                get;
                set;
            }

            public float BaseValue {
                get;
                set;
            }

            public float SympathiesIndices {
                get;
                set;
            }
        }

        public enum AmbianceState {
            Nonexistent,
            Bad,
            Neutral,
            Good
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised after each change to the stored relations; the empty default handler means it
        /// always has a target.
        /// </summary>
        public event System.Action OnAmbianceChanged = new System.Action(() => { });
        #endregion

        #region Properties
        public Building Building { get; set; }

        public float BadAmbianceLimit => badAmbianceLimit;
        public float GoodAmbianceLimit => goodAmbianceLimit;

        public ColleaguesRelationDictionary ExistingColleaguesRelations => existingColleaguesRelations;

        public StockedAmbianceData AmbianceData { get; set; }

        public TooltipComputationLinesInterpreter TooltipComputationLinesInterpreter => tooltipComputationLinesInterpreter;


        #endregion

        #region Serialized Datas
        [SerializeField]
        private Formula formula;

        /// <summary>
        /// Both limits are read by GetAmbianceState and carried over by Copy.
        /// </summary>
        [SerializeField]
        private float badAmbianceLimit = -5f;

        [SerializeField]
        private float goodAmbianceLimit = -5f;

        /// <summary>
        /// Not serialized, so each instance starts empty, and Copy does not carry it over.
        /// </summary>
        private ColleaguesRelationDictionary existingColleaguesRelations = new ColleaguesRelationDictionary();

        [SerializeField]
        private TooltipComputationLinesInterpreter tooltipComputationLinesInterpreter;
        #endregion

        #region Methods
        #region Public

        /// <summary>
        /// Copies the formula, limits and interpreter references; the stored relations and the
        /// linked Building are not copied.
        /// </summary>
        public void Copy(BuildingAmbiance refBuildingAmbiance) {
            this.formula = refBuildingAmbiance.formula;
            this.badAmbianceLimit = refBuildingAmbiance.badAmbianceLimit;
            this.goodAmbianceLimit = refBuildingAmbiance.goodAmbianceLimit;
            this.tooltipComputationLinesInterpreter = refBuildingAmbiance.tooltipComputationLinesInterpreter;
        }

        public BuildingAmbiance CreateInstance() => CreateInstance<BuildingAmbiance>();

        /// <summary>
        /// Finds the ambiance data in a workerslot.
        /// </summary>
        /// <returns></returns>
        public float FindAmbianceData() {
            // Student slots are left out, but empty worker slots still count, as null entries.
            List<Villager> workers = Building.BuildingSlots
                .Where(x => x is not StudentSlot)
                .Select(x => x.Villager).ToList();

            // Returns 0 when no relation is stored or exactly one worker slot exists, without
            // evaluating the formula.
            if (!existingColleaguesRelations.Any() || workers.Count == 1) { return 0f; }

            // Fills the formula's parameters for this building before its value and parameters are
            // read.
            FormulaManager.FindAmbianceData(formula.Expression, Building);

            AmbianceData = new StockedAmbianceData(formula.Expression);

            return Mathf.RoundToInt((float)formula.Expression.Value);
        }

        /// <summary>
        /// Below the good limit gives Good, otherwise above the bad limit gives Bad, otherwise
        /// Neutral. With both limits at their default of -5, a value of -6 is Good, -4 is Bad and
        /// exactly -5 is Neutral.
        /// </summary>
        public AmbianceState GetAmbianceState(float value) {

            List<Villager> workers = Building.BuildingSlots
                .Where(x => x is not StudentSlot)
                .Select(x => x.Villager).ToList();

            AmbianceState valueAmbiance;

            if (ExistingColleaguesRelations.Count == 0) {
                valueAmbiance = AmbianceState.Nonexistent;
            } else if (workers.Count == 1) {
                valueAmbiance = AmbianceState.Nonexistent;
            } else {
                if (value < goodAmbianceLimit) {
                    valueAmbiance = AmbianceState.Good;
                } else if (value > badAmbianceLimit) {
                    valueAmbiance = AmbianceState.Bad;
                } else if (value <= badAmbianceLimit && value >= goodAmbianceLimit) {
                    valueAmbiance = AmbianceState.Neutral;
                } else {
                    valueAmbiance = AmbianceState.Nonexistent;
                }
            }

            return valueAmbiance;
        }

        /// <summary>
        /// Initializes the ambiance.
        /// </summary>
        public void Init(Building linkedBuilding) {
            // Must run before FindAmbianceData, which reads Building and the formula.
            formula.Init();
            this.Building = linkedBuilding;
        }

        /// <summary>
        /// Returns a new dictionary holding only the pairs that include the given villager.
        /// </summary>
        public ColleaguesRelationDictionary GetRelationsWith(Villager villager) {
            var result = new ColleaguesRelationDictionary();

            foreach (var key in ExistingColleaguesRelations.Keys) {
                if (key.Contains(villager)) {
                    result.Add(key, ExistingColleaguesRelations[key]);
                }
            }

            return result;
        }

        public void RemoveRelation(Villager firstVillager, Villager secondVillager) {
            ExistingColleaguesRelations.Remove(firstVillager, secondVillager);

            OnAmbianceChanged?.Invoke();
        }

        public void RemoveVillagerFromColleaguesRelation(Villager villager) {
            ExistingColleaguesRelations.RemoveAll(villager);

            OnAmbianceChanged?.Invoke();
        }

        /// <summary>
        /// Reuses the stored key for the pair or adds a new one, resets its value to 0, then adds
        /// ProdBonusAmount * 100 for each production trait effect aimed at any work or at this
        /// building's linked work; bonuses of 0.1 and 0.05 give 15.
        /// </summary>
        public void StockRelation(Villager firstVillager, Villager secondVillager, Relation relation) {

            BothVillagers key = null;

            if (ExistingColleaguesRelations.ContainsKey(firstVillager, secondVillager)) {

                key = ExistingColleaguesRelations.GetKey(firstVillager, secondVillager);
            } else {

                key = new BothVillagers(firstVillager, secondVillager);

                ExistingColleaguesRelations.Add(key, 0f);
            }

            ExistingColleaguesRelations[key] = 0;

            Trait trait = relation.GetCurrentTrait();

            // Without a trait or trait effects, the pair stays at 0 and no event is raised.
            if (trait == null) { return; }

            if (trait.RefTraitEffects == null) { return; }

            foreach (var effect in trait.RefTraitEffects) {
                if (effect is AffectProdTraitEffect traitEffect) {
                    if (traitEffect.AffectedWork == null || traitEffect.AffectedWork.Id == Building.BuildingProfile.LinkedWork.Id) {
                        existingColleaguesRelations[key] += traitEffect.ProdBonusAmount * 100;
                    }
                }
            }

            OnAmbianceChanged?.Invoke();
        }

        /// <summary>
        /// Gives 0 and false when the pair was never stored.
        /// </summary>
        public bool TryFindStockedRelation(Villager firstVillager, Villager secondVillager, out float value) {
            if (ExistingColleaguesRelations.ContainsKey(firstVillager, secondVillager)) {

                value = ExistingColleaguesRelations[firstVillager, secondVillager];
                return true;
            }

            value = 0;
            return false;
        }
        #endregion
        #endregion
    }
}
