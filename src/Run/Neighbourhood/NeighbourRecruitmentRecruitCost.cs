/*
 * Recruit price as a consumed resource cost. Amount is recomputed on every read from a formula fed
 * with town parameters, then scaled by the difficulty modifier when one is set. The result is
 * floored and capped at 9999.
 */
using Kingdom.Application.Formula;
using Kingdom.Run.Town;
using Kingdom.Run.Resource;

using TPLib;
using UnityEngine;
using UnityEngine.Serialization;

namespace Kingdom.Run.Neighbourhood
{
    public class NeighbourRecruitmentRecruitCost : ResourceCost
    {
        [SerializeField] Formula recruitFormula;
        public override bool IsConsumption => true;
        public NeighbourRecruitmentRecruitCost(Resource.Resource resource, int cost, bool canBeDiscounted) : base(resource, cost, canBeDiscounted)
        {
        }

        public override int Amount
        {
            get
            {
                return GetRecruitValue();
            }
        }
        public override bool AmountVisible => false;

        public void Init()
        {
            recruitFormula.Init();
        }
        
        
        public int GetRecruitValue()
        {
            FormulaManager.FindGenericTownParameters(recruitFormula.Expression);
            float result = recruitFormula.Expression.Value;

            // Without a difficulty modifier, the raw formula value is used as it is.
            if (DifficultyModifier != null)
                result = DifficultyModifier.GetModifiedValue(
                    result,
                    GetDifficultyModifierFormula()
                );


            // Example: 10500.6 floors to 10500 and is capped to 9999, while 42.8 gives 42.
            return Mathf.Min(Mathf.FloorToInt(result), 9999);
            
        }
    }
}
