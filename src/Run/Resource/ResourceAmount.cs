/*
 * Describes amounts of a resource used as costs or yields. ResourceAmount scales a fixed editor
 * amount by a local difficulty modifier, whose global formula comes from the resource's production
 * or consumption modifier. ResourceCost treats the amount as consumption, applies the builder's
 * ticket discount, and checks or spends stock through the town's resource owner. ResourceCosts
 * bundles several costs, checking them all in IsPayable and paying them all in Pay.
 * ResourceFormulaAmount evaluates a formula instead of a constant and needs Init before
 * evaluation.
 */
using System;
using Framework.Expression;
using Kingdom.Application.Formula;
using Kingdom.Application.RunSettings;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Resource
{
    [Serializable]
    public class ResourceAmount
    {
        #region Serialized Fields
        [SerializeField] private Resource resource = default;
        [SerializeField, Tooltip("Global modifier is located in Resource scriptable object")] private RunGlobalOrLocalDifficultyModifier difficultyModifier = default;
        public RunGlobalOrLocalDifficultyModifier DifficultyModifier => difficultyModifier;

        [SerializeField, Range(1, 10000)] private int amount = 5;
        #endregion

        #region Contructor
        /// <summary>
        /// Amounts built in code start as production; ResourceCost overrides IsConsumption to
        /// return true.
        /// </summary>
        public ResourceAmount(Resource resource, int amount)
        {
            this.resource = resource;
            this.amount = amount;

            IsConsumption = false;
        }
        #endregion

        #region Properties
        /// <summary>
        /// This is recomputed on every read. Example: an amount of 10 under a modifier that doubles
        /// it reads as 20. Without a local modifier, the raw amount is returned unchanged.
        /// </summary>
        public virtual int Amount => difficultyModifier != null
            ? Mathf.RoundToInt(difficultyModifier.GetModifiedValue(amount, GetDifficultyModifierFormula()))
            : amount;

        public virtual string AmountName => "Amount";

        public virtual bool AmountVisible => true;

        public Resource Resource => resource;

        public virtual bool IsConsumption { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Changes the raw amount before any modifier, so Amount shows the change scaled.
        /// </summary>
        public void ChangeAmount(int modifier)
        {
            amount += modifier;
        }

        /// <summary>
        /// Picks the resource's consumption or production formula. It returns null, leaving only
        /// the local modifier, when the local settings opt out of the global one or no global
        /// modifier is active. The local modifier is read without a null check, so one must be set.
        /// </summary>
        public RunDifficultyModifierFormula GetDifficultyModifierFormula()
        {
            RunDifficultyModifier difficultyModifier = IsConsumption ? resource.ConsumptionDifficultyModifier : resource.ProductionDifficultyModifier;

            if (this.difficultyModifier.DontApplyGlobalDifficultyModifier == false
                && difficultyModifier != null
                && difficultyModifier.HasActiveModifier)
            {
                return difficultyModifier.GetDifficultyModifierFormula();
            }

            return null;
        }

        public void SetGlobalOrLocalDifficultyModifier(RunGlobalOrLocalDifficultyModifier newDifficultyModifier)
        {
            difficultyModifier = newDifficultyModifier;
        }
        #endregion
    }

    [Serializable]
    public class ResourceCost : ResourceAmount
    {
        public override bool IsConsumption => true;

        #region Constructor
        public ResourceCost(Resource resource, int cost, bool canBeDiscounted) : base(resource, cost)
        {
            CanBeDiscounted = canBeDiscounted;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Each assigned ticket removes TicketDiscountValue of the difficulty-adjusted amount,
        /// rounded up. Example: amount 10 with two tickets at 0.1 gives ceil(10 × 0.8) = 8. Tickets
        /// are read live, so the cost changes as tickets are assigned.
        /// </summary>
        public override int Amount => CanBeDiscounted && TPSingleton<TownManager>.Instance.BuildingOwner.Builder.AssignedTickets != 0
                    ? Mathf.CeilToInt(base.Amount * (1 - (TPSingleton<TownManager>.Instance.BuildingOwner.Builder.AssignedTickets * TPSingleton<TownManager>.Instance.BuildingOwner.Builder.TicketDiscountValue)))
                    : base.Amount;

        public virtual bool CanBeDiscounted { get; protected set; }
        #endregion

        #region Methods
        /// <summary>
        /// A cost without a resource is always payable. Otherwise it needs a TownManager and enough
        /// of the resource to cover the discounted Amount. Because &amp;&amp; binds tighter than
        /// ||, a missing TownManager makes a real cost unpayable.
        /// </summary>
        public virtual bool IsPayable()
        {
            return Resource == null || TPSingleton<TownManager>.Exist() && TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(Resource.Id).CurrentValue >= Amount;
        }

        /// <summary>
        /// Does nothing without a TownManager or a resource; otherwise it spends the discounted
        /// Amount through the resource owner.
        /// </summary>
        public virtual void Pay()
        {
            if (TPSingleton<TownManager>.Exist() == false || Resource == null)
                return;
            
            TPSingleton<TownManager>.Instance.ResourcesOwner.UseResource(Resource.Id, Amount);
        }

        /// <summary>
        /// Makes sure a local modifier exists, so Amount and the formula lookup can read it.
        /// </summary>
        public void DebugFillDifficultyModifierIfEmpty()
        {
            if (DifficultyModifier == null)
            {
                SetGlobalOrLocalDifficultyModifier(new RunGlobalOrLocalDifficultyModifier());
            }
        }
        #endregion
    }

    public class ResourceCosts
    {
        #region Constructor
        /// <summary>
        /// Each copy takes the source's current Amount, with discount and difficulty already
        /// applied, as its new base amount and gets the given discount flag. A null input leaves
        /// Costs null, which IsPayable treats as payable and Pay skips.
        /// </summary>
        public ResourceCosts(ResourceCost cost, bool canBeDiscounted)
        {
            if (cost != null)
            {
                Costs = new ResourceCost[1];
                Costs[0] = new ResourceCost(cost.Resource, cost.Amount, canBeDiscounted);
            }

            CanBeDiscounted = canBeDiscounted;
        }

        public ResourceCosts(ResourceCost[] costs, bool canBeDiscounted)
        {
            if (costs != null)
            {
                Costs = new ResourceCost[costs.Length];
                for (int i = 0; i < costs.Length; i++)
                {
                    Costs[i] = new ResourceCost(costs[i].Resource, costs[i].Amount, canBeDiscounted);
                }
            }

            CanBeDiscounted = canBeDiscounted;
        }
        #endregion

        #region Properties
        public bool CanBeDiscounted { get; set; }
        public ResourceCost[] Costs { get; protected set; }
        #endregion

        #region Methods
        /// <summary>
        /// Stops at the first cost that cannot be paid.
        /// </summary>
        public virtual bool IsPayable()
        {
            if (Costs != null)
            {
                for (int i = 0; i < Costs.Length; i++)
                {
                    if (!Costs[i].IsPayable())
                        return false;
                }
            }
            return true;
        }

        public virtual void Pay()
        {
            if (Costs == null) return;

            for (int i = 0; i < Costs.Length; i++)
            {
                Costs[i].Pay();
            }

            // Assigned tickets are used once, after all costs are paid, and only for discountable
            // bundles.
            if (CanBeDiscounted)
            {
                TPSingleton<TownManager>.Instance.BuildingOwner.Builder.UseAssignedTickets();
            }
        }
        #endregion
    }

    [Serializable]
    public class ResourceFormulaAmount
    {
        #region Serialized Fields
        [SerializeField] private Resource resource = default;
        [SerializeField] private Kingdom.Application.Formula.Formula amount = default;
        [SerializeField] private RunGlobalOrLocalDifficultyModifier difficultyModifier = default;
        #endregion

        #region Fields
        private Action<Expression> customParseFunction = default;
        #endregion

        #region Constructor
        public ResourceFormulaAmount(Resource resource, Kingdom.Application.Formula.Formula amount)
        {
            this.resource = resource;
            this.amount = amount;
        }
        #endregion

        #region Properties
        public Resource Resource => resource;
        #endregion

        #region Methods
        /// <summary>
        /// Returns 0 without a resource. The custom parser runs first, then the town parameters are
        /// applied to the expression. Its value is read next, followed by the difficulty modifier
        /// and rounding.
        /// </summary>
        public int EvaluateResourceAmount()
        {
            if (resource == null)
                return 0;

            customParseFunction?.Invoke(amount.Expression);
            FormulaManager.FindGenericTownParameters(amount.Expression);

            float finalAmount= (float)amount.Expression.Value;
            if (difficultyModifier != null)
            {
                finalAmount = difficultyModifier.GetModifiedValue(finalAmount, GetGlobalDifficultyModifierFormula());
            }

            return Mathf.RoundToInt(finalAmount);
        }

        /// <summary>
        /// Must be called before EvaluateResourceAmount, which reads the formula's expression and
        /// the stored parse function.
        /// </summary>
        public void Init(Action<Expression> parseFunction = null)
        {
            amount.Init();
            customParseFunction = parseFunction;
        }
        /// <summary>
        /// Always uses the resource's production modifier, whereas ResourceAmount can pick the
        /// consumption one.
        /// </summary>
        public RunDifficultyModifierFormula GetGlobalDifficultyModifierFormula()
        {
            RunDifficultyModifier difficultyModifier = resource.ProductionDifficultyModifier;

            if (this.difficultyModifier.DontApplyGlobalDifficultyModifier == false
                && difficultyModifier != null
                && difficultyModifier.HasActiveModifier)
            {
                return difficultyModifier.GetDifficultyModifierFormula();
            }

            return null;
        }
        #endregion
    }
}
