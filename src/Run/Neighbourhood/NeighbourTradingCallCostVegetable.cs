/*
 * Second trading-call price as a consumed resource cost. Amount is recomputed on every read from a
 * formula fed with trading parameters and floored, for example 15.7 gives 15. Unlike the heart
 * cost, no difficulty modifier or 9999 cap is applied here.
 */
using Kingdom.Application.Formula;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Neighbourhood
{
    public class NeighbourTradingCallCostVegetable : ResourceCost
    {
        [SerializeField] Formula rerollFormula;
        public override bool IsConsumption => true;
        public NeighbourTradingCallCostVegetable(Resource.Resource resource, int cost, bool canBeDiscounted) : base(resource, cost, canBeDiscounted)
        {
        }

        public override int Amount
        {
            get
            {
                return GetLlamaCallValue();
            }
        }
        public override bool AmountVisible => false;

        public void Init()
        {
            rerollFormula.Init();
        }
        
        
        public int GetLlamaCallValue()
        {
            FormulaManager.FindTradingParameters(rerollFormula.Expression);
            return Mathf.FloorToInt(rerollFormula.Expression.Value);
            
        }
    }
}
