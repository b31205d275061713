/*
 * Price of a trading call as a consumed resource cost. Amount is recomputed on every read from a
 * formula fed with trading parameters, then scaled by the difficulty modifier when one is set. The
 * result is floored and capped at 9999, so 12000.5 gives 9999 and 7.9 gives 7.
 */
using Kingdom.Application.Formula;
using Kingdom.Run.Town;
using Kingdom.Run.Resource;

using TPLib;
using UnityEngine;

namespace Kingdom.Run.Neighbourhood
{
    public class NeighbourTradingCallCostHeart : ResourceCost
    {
        [SerializeField] Formula rerollFormula;
        public override bool IsConsumption => true;
        public NeighbourTradingCallCostHeart(Resource.Resource resource, int cost, bool canBeDiscounted) : base(resource, cost, canBeDiscounted)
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

            float result = rerollFormula.Expression.Value;

            // Without a difficulty modifier, the raw formula value is used as it is.
            if (DifficultyModifier != null)
                result = DifficultyModifier.GetModifiedValue(
                    result,
                    GetDifficultyModifierFormula()
                );
                    
            return Mathf.Min(Mathf.FloorToInt(result), 9999);
            
        }
    }
}
