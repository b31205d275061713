/*
 * Reroll price as a consumed resource cost. Its formula receives the current recruit price as the
 * general value "RecruitPrice", so the reroll cost follows the recruit cost at each read. The
 * result is floored and capped at 9999. Reading it needs the NeighbourhoodManager singleton and
 * its recruitment instance.
 */
using Kingdom.Application.Formula;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Neighbourhood
{
    public class NeighbourRecruitmentRerollCost : ResourceCost
    {
        [SerializeField] Formula rerollFormula;
        public override bool IsConsumption => true;
        public NeighbourRecruitmentRerollCost(Resource.Resource resource, int cost, bool canBeDiscounted) : base(resource, cost, canBeDiscounted)
        {
        }

        public override int Amount
        {
            get
            {
                return GetRerollValue();
            }
        }
        public override bool AmountVisible => false;

        public void Init()
        {
            rerollFormula.Init();
        }
        
        
        public int GetRerollValue()
        {
            FormulaManager.FindGeneralData(rerollFormula.Expression, "RecruitPrice", TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.RecruitmentSettings.RecruitCost.GetRecruitValue());
            return Mathf.Min(Mathf.FloorToInt(rerollFormula.Expression.Value), 9999);
            
        }
    }
    
    
}
