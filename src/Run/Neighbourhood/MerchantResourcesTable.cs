namespace Kingdom.Run.Neighbourhood
{
    using System.Collections.Generic;
    using System.Text;
    using Kingdom.Application.Formula;
    using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;
    using Kingdom.Application.RunSettings;
    using Kingdom.Run.Resource;
    using Kingdom.Run.Town;
    using Sirenix.OdinInspector;
    using TPLib;
    using TPLib.Log;
    using UnityEngine;

    /// <summary>
    /// Contains informations concerning merchant in the game
    /// </summary>
    [CreateAssetMenu(fileName = "Merchant Resources Table 01", menuName = "Kingdom/Event/MerchantResourcesTable")]
    public class MerchantResourcesTable : SerializedScriptableObject
    {

        #region Variables Declaration
        /// <summary>
        /// Names inside of game config.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// The gold name
            /// </summary>
            public const string GoldName = "Gold";
            /// <summary>
            /// The vegetable name
            /// </summary>
            public const string VegetableName = "Vegetable";
            /// <summary>
            /// The heart name
            /// </summary>
            public const string HeartName = "Heart";
        }

        /// <summary>
        /// All the resource ratios that are able to be exchanged by a merchant.
        /// </summary>
        [SerializeField] private ResourceRatio[] availableTownResources = null;

        /// <summary>
        /// Series of values that define what resource is being asked for each offer
        /// </summary>
        [SerializeField] private Kingdom.Application.Formula.Formula randomMultiplierResourceFormulaX = null;

        /// <summary>
        /// Series of values that define what resource is being asked for each offer
        /// </summary>
        [SerializeField] private Kingdom.Application.Formula.Formula randomMultiplierResourceFormulaY = null;

        /// <summary>
        /// Difficulty modifier linked to merchant resource.
        /// </summary>
        [SerializeField] private RunGlobalOrLocalDifficultyModifier askedResourceDifficultyModifier;

        /// <summary>
        /// Series of values that define what gold resource is being asked for each offer
        /// </summary>
        [SerializeField] private Kingdom.Application.Formula.Formula randomMultiplierGoldFormulaX = null;

        /// <summary>
        /// Series of values that define what gold resource is being asked for each offer
        /// </summary>
        [SerializeField] private Kingdom.Application.Formula.Formula randomMultiplierGoldFormulaY = null;

        /// <summary>
        /// Difficulty modifier linked to merchant gold.
        /// </summary>
        [SerializeField] private RunGlobalOrLocalDifficultyModifier askedGoldDifficultyModifier;
        #endregion
        #region Variables Properties
        /// <summary>
        /// Gets the given resources.
        /// </summary>
        public List<ResourceAmount> GainedResource { get; private set; }
        /// <summary>
        /// Gets the random multiplier.
        /// </summary>
        public float RandomMultiplier { get; private set; }

        /// <summary>
        /// Gets the resource the merchant requires for the transaction to be made
        /// </summary>
        public List<ResourceCost> AskedResource { get; private set; }

        #endregion
        #region Variables Declaration

        /// <summary>
        /// Log builder used for describing to players what is going on within a merchant's
        /// offer.
        /// </summary>
        private StringBuilder townResourceLog = null;

        /// <summary>
        /// The old asked resource.
        /// </summary>
        private string oldAskedResource;

        /// <summary>
        /// The old amount asked.
        /// </summary>
        private int oldAskedAmount;

        #endregion
        #region Main Methods

        /// <summary>
        /// Updates all formulas in the merchant resource table.
        /// </summary>
        public void Init()
        {
            // Cleared so the next InitAskedResource builds fresh lists of three offers.
            this.AskedResource = null;
            this.GainedResource = null;

            this.randomMultiplierResourceFormulaX.Init();
            this.randomMultiplierResourceFormulaY.Init();

            this.randomMultiplierGoldFormulaX.Init();
            this.randomMultiplierGoldFormulaY.Init();
        }


        /// <summary>
        /// Initializes the resource the merchant is asking for when giving the new resource.
        /// </summary>
        public void InitAskedResource()
        {
            // Always three offers; the placeholder entries have no resource, so the first run has
            // no previous offer to compare against.
            if (this.AskedResource == null)
            {
                this.AskedResource = new List<ResourceCost>();
                this.AskedResource.Add(new ResourceCost(null, 0, false));
                this.AskedResource.Add(new ResourceCost(null, 0, false));
                this.AskedResource.Add(new ResourceCost(null, 0, false));
            }

            // Reset per call; each offer in turn overwrites it with its own previous value before
            // being re-rolled.
            this.oldAskedResource = string.Empty;
            this.oldAskedAmount = -1;

            // Init each offer
            for (int j = 0; j < this.AskedResource.Count; j++)
            {
                // Random the order of the available resources
                List<ResourceRatio> availableResources = new List<ResourceRatio>(this.availableTownResources);
                // Shuffling makes the first acceptable resource a random pick among the eligible
                // ones.
                TPHelpers.Shuffle(availableResources);

                // Stock asked resource
                if (this.AskedResource[j] != null && this.AskedResource[j].Resource != null)
                {
                    // Remembered so the new amount for this slot can differ from the one it
                    // replaces.
                    this.oldAskedResource = this.AskedResource[j].Resource.Id;
                    this.oldAskedAmount = this.AskedResource[j].Amount;
                }

                // Reset the resource
                this.AskedResource[j] = null;

                // Create log
                this.townResourceLog = this.townResourceLog.NewOrClear();
                this.townResourceLog.Append("Trying to find a givable resource for the merchant");

                // Find a resource to give
                for (int i = 0; i < availableResources.Count; i++)
                {
                    // Find the first resource "givable"
                    if (availableResources[i].CanBeAsked)
                    {
                        // Prevent gold from being asked in the first offer
                        if (j == 0 && availableResources[i].Resource.Id == Constants.GoldName)
                        {
                            // The first offer never asks for gold, because the first given
                            // resource must be gold and cannot be traded for itself.
                            continue;
                        }

                        // Non-base resources are asked only once the town produces them.
                        if (availableResources[i].Category != ResourceRatio.ResourceCategory.Base && !(TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(availableResources[i].Resource.Id).IsProduced))
                        {
                            this.townResourceLog.Append("\nThe resource " + availableResources[i].Resource.Id + " is not currently produced.");
                            continue; // This resource is not yet produced, do not allow building mechanics to be used to bypass
                        }

                        // Check if trader is built: if it is, do not give a resource that is already listed somewhere else in the list
                        if (TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingSettings.TraderBuilding.IsBuilt && j > 0)
                        {
                            // With the trader built, later offers skip resources already asked by
                            // earlier ones.
                            bool resourceStillValid = true;

                            for (int k = 0; k < j; k++)
                            {
                                // An earlier slot left empty asks for nothing.
                                if (this.AskedResource[k] != null && availableResources[i].Resource.Id == this.AskedResource[k].Resource.Id)
                                {
                                    resourceStillValid = false;
                                }
                            }

                            if (!resourceStillValid)
                            {
                                this.townResourceLog.Append("\nThe resource " + availableResources[i].Resource.Id + " is already asked.");
                                continue;
                            }
                        }

                        // Attribute the resource
                        this.RandomMultiplier = this.GetRandomMultiplier(availableResources[i].Resource);
                        // The base amount is truncated to an int before the multiplier; e.g. base
                        // 12.7 becomes 12, times 1.5 rounds to 18.
                        int baseProdResource = (int)this.GetResourceFormula(availableResources[i].Resource).Expression.Value;
                        int resourceAmount = Mathf.RoundToInt(baseProdResource * this.RandomMultiplier);

                        // If the same resource and amount come up again, one is added, e.g. 18
                        // becomes 19.
                        if (this.oldAskedResource == availableResources[i].Resource.Id && this.oldAskedAmount == resourceAmount)
                        {
                            resourceAmount = resourceAmount + 1;
                        } // The next asked amount must be different to the previous one

                        this.AskedResource[j] = new ResourceCost(availableResources[i].Resource, resourceAmount, false);

                        // Print into town event log
                        this.townResourceLog.Append(string.Format("\nPropose {0} {1} to give. (BaseProd = {2})", this.AskedResource[j].Amount, this.AskedResource[j].Resource.Id, baseProdResource));
                        // Only the first eligible resource is taken; with none eligible the slot
                        // stays null.
                        break;
                    }
                }
            }

            // Only the last offer's log is written, because the builder is cleared for each offer.
            TPSingleton<TownManager>.Instance.EventOwner.Log(this.townResourceLog.ToString());
        }

        /// <summary>
        /// Gets the random multiplier.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <returns>System.Single.</returns>
        public float GetRandomMultiplier(Resource resource)
        {
            float x;
            float y;
            RunDifficultyModifierFormula difficultyModifier = null;

            if (resource.Id == Constants.GoldName)
            {
                // Town parameters are bound into the expressions before they are evaluated.
                FormulaManager.FindGenericTownParameters(this.randomMultiplierGoldFormulaX.Expression);
                FormulaManager.FindGenericTownParameters(this.randomMultiplierGoldFormulaY.Expression);
                x = (float)this.randomMultiplierGoldFormulaX.Expression.Value;
                y = (float)this.randomMultiplierGoldFormulaY.Expression.Value;

                if (this.askedGoldDifficultyModifier != null)
                {
                    // Gold and other resources each have their own formulas and difficulty
                    // modifier.
                    difficultyModifier = this.GetGlobalDifficultyModifierFormula(resource, this.askedGoldDifficultyModifier.DontApplyGlobalDifficultyModifier);

                    x = this.askedGoldDifficultyModifier.GetModifiedValue(x, difficultyModifier);
                    y = this.askedGoldDifficultyModifier.GetModifiedValue(y, difficultyModifier);
                }
            }
            else
            {
                FormulaManager.FindGenericTownParameters(this.randomMultiplierResourceFormulaX.Expression);
                FormulaManager.FindGenericTownParameters(this.randomMultiplierResourceFormulaY.Expression);
                x = (float)this.randomMultiplierResourceFormulaX.Expression.Value;
                y = (float)this.randomMultiplierResourceFormulaY.Expression.Value;

                if (this.askedResourceDifficultyModifier != null)
                {
                    difficultyModifier = this.GetGlobalDifficultyModifierFormula(resource, this.askedResourceDifficultyModifier.DontApplyGlobalDifficultyModifier);

                    x = this.askedResourceDifficultyModifier.GetModifiedValue(x, difficultyModifier);
                    y = this.askedResourceDifficultyModifier.GetModifiedValue(y, difficultyModifier);
                }
            }

            // Both bounds are floored at 1, so the multiplier never shrinks an amount; e.g. x 0.5
            // and y 2 give a value in 1..2. If x exceeds y the bounds are swapped by the range
            // call.
            return UnityEngine.Random.Range(Mathf.Max(x, 1f), Mathf.Max(y, 1f));
        }
        /// <summary>
        /// Gets the asked resource for the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>ResourceCost.</returns>
        public ResourceCost GetAskedResource(int index)
        {
            // Throws when the lists are not built yet or the index is outside 0..2.
            return this.AskedResource[index];
        }

        /// <summary>
        /// Sets the asked resource for the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="resourceCost">The resource cost.</param>
        public void SetAskedResource(int index, ResourceCost resourceCost)
        {
            // Builds the three placeholder slots so a saved offer can be restored before any
            // generation.
            if (this.AskedResource == null)
            {
                this.AskedResource = new List<ResourceCost>();
                this.AskedResource.Add(new ResourceCost(null, 0, false));
                this.AskedResource.Add(new ResourceCost(null, 0, false));
                this.AskedResource.Add(new ResourceCost(null, 0, false));
            }

            this.AskedResource[index] = resourceCost;
        }


        /// <summary>
        /// Initializes the resource the merchant is asking for when gaining the new resource.
        /// </summary>
        public void InitGivenResource()
        {
            // Runs after InitAskedResource, since every slot reads the asked resource with the
            // same index.
            if (this.GainedResource == null)
            {
                this.GainedResource = new List<ResourceAmount>();
                this.GainedResource.Add(new ResourceAmount(null, 0));
                this.GainedResource.Add(new ResourceAmount(null, 0));
                this.GainedResource.Add(new ResourceAmount(null, 0));
            }

            // Init each offer
            for (int j = 0; j < this.GainedResource.Count; j++)
            {
                // Random the order of the available resources
                List<ResourceRatio> availableResources = new List<ResourceRatio>(this.availableTownResources);
                // A separate shuffle per offer, independent of the asked-resource shuffle.
                TPHelpers.Shuffle(availableResources);

                // Reset the resource
                this.GainedResource[j] = null;

                // No offer can be given when no resource is asked for this slot.
                if (this.AskedResource[j] == null || this.AskedResource[j].Resource == null)
                {
                    continue;
                }

                // Create log
                this.townResourceLog = this.townResourceLog.NewOrClear();
                this.townResourceLog.Append("Trying to find a resource for the merchant to give");

                // Find a resource to give
                for (int i = 0; i < availableResources.Count; i++)
                {
                    // Find the first resource "givable"
                    if (availableResources[i].CanBeGiven)
                    {
                        // Only gold can be given in the first offer
                        if (j == 0 && availableResources[i].Resource.Id != Constants.GoldName)
                        {
                            // The first offer only ever gives gold.
                            continue;
                        }

                        // Do not give the same than asked
                        if (availableResources[i].Resource.Id == this.AskedResource[j].Resource.Id)
                        {
                            // A resource is never offered in exchange for itself.
                            this.townResourceLog.Append("\nThe resource " + availableResources[i].Resource.Id + " cannot be exchanged with itself.");
                            continue;
                        }

                        // Evaluated before the branch because the small-amount case gives exactly
                        // this base amount.
                        int baseProdResource = (int)this.GetResourceFormula(availableResources[i].Resource).Expression.Value;

                        // Calculate the given resource
                        float ratio = (availableResources[i].Ratio * 1f) / this.GetResourceRatio(this.AskedResource[j].Resource);

                        // Given amount is asked times ratioGiven divided by ratioAsked; e.g. asked
                        // 10, ratios 2 and 4 give 0.5, so 5 are given.
                        if (this.AskedResource[j].Amount * ratio < 1)
                        {
                            // When under one unit, the base amount is given and the asked amount
                            // is raised instead; e.g. ratio 0.25 and asked base 8 ask ceil(4)
                            // times 8, which is 32.
                            this.GainedResource[j] = new ResourceAmount(availableResources[i].Resource, baseProdResource);
                            baseProdResource = (int)this.GetResourceFormula(this.AskedResource[j].Resource).Expression.Value;
                            this.AskedResource[j] = new ResourceCost(this.AskedResource[j].Resource, (int)(Mathf.Ceil(1f / ratio) * baseProdResource), false);
                        }
                        else
                        {
                            // Rounded up, e.g. 7 times 0.5 gives 3.5 and 4 are given.
                            this.GainedResource[j] = new ResourceAmount(availableResources[i].Resource, (int)Mathf.Ceil((this.AskedResource[j].Amount) * ratio));
                        }

                        // Print into town event log
                        this.townResourceLog.Append(string.Format("\nPropose {0} {1} to gain.", this.GainedResource[j].Amount, this.GainedResource[j].Resource.Id));
                        break;
                    }
                }
            }

            // As with asked resources, only the last offer's log is written.
            TPSingleton<TownManager>.Instance.EventOwner.Log(this.townResourceLog.ToString());
        }

        /// <summary>
        /// Gets the given resource for the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>ResourceAmount.</returns>
        public ResourceAmount GetGainedResource(int index)
        {
            return this.GainedResource[index];
        }

        /// <summary>
        /// Sets the given resource for the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="resourceAmount">The given resource.</param>
        public void SetGainedResource(int index, ResourceAmount resourceAmount)
        {
            if (this.GainedResource == null)
            {
                this.GainedResource = new List<ResourceAmount>();
                this.GainedResource.Add(new ResourceAmount(null, 0));
                this.GainedResource.Add(new ResourceAmount(null, 0));
                this.GainedResource.Add(new ResourceAmount(null, 0));
            }

            this.GainedResource[index] = resourceAmount;
        }

        /// <summary>
        /// Gets the ratio for the specified resource.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <returns>System.Int32.</returns>
        public int GetResourceRatio(Resource resource)
        {
            // The first entry with a matching id wins; a resource missing from the table gets
            // ratio 1.
            for (int i = 0; i < this.availableTownResources.Length; i++)
            {
                if (this.availableTownResources[i].Resource.Id == resource.Id)
                {
                    return this.availableTownResources[i].Ratio;
                }
            }

            // The default ratio of 1 keeps the division in InitGivenResource finite.
            return 1;
        }


        /// <summary>
        /// Gets the base value formula for the specified resource.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <returns>The resource's base value formula.</returns>
        public Kingdom.Application.Formula.Formula GetResourceFormula(Resource resource)
        {
            for (int i = 0; i < this.availableTownResources.Length; i++)
            {
                if (this.availableTownResources[i].Resource.Id == resource.Id)
                {
                    // Initialised and bound to the resource on every call, so the value reflects
                    // the current town state.
                    this.availableTownResources[i].FormulaBaseValue.Init();
                    FormulaManager.FindResource(this.availableTownResources[i].FormulaBaseValue.Expression, resource.Id);

                    return this.availableTownResources[i].FormulaBaseValue;
                }
            }

            // Null for an unknown resource, which the callers dereference.
            return null;
        }

        /// <summary>
        /// Gets whether the given resource has a global difficulty modifier and return it.
        /// </summary>
        /// <param name="askedResource">The resource to get from.</param>
        /// <param name="dontApplyGlobalModifier">Force no application of this global difficulty modifier.</param>
        /// <returns>The resource's consumption difficulty modifier.</returns>
        private RunDifficultyModifierFormula GetGlobalDifficultyModifierFormula(Resource askedResource, bool dontApplyGlobalModifier)
        {
            RunDifficultyModifier globalDifficultyModifier = null;

            if (askedResource != null)
            {
                globalDifficultyModifier = askedResource.ConsumptionDifficultyModifier;
            }

            // Applied only when allowed, present and active; otherwise the modifier runs without a
            // global formula.
            if (!dontApplyGlobalModifier && globalDifficultyModifier != null && globalDifficultyModifier.HasActiveModifier)
            {
                return globalDifficultyModifier.GetDifficultyModifierFormula();
            }

            return null;
        }
        #endregion
    }
}
