/*
 * Holds the recruitment timing settings, all counted in days because the caller subtracts days
 * passed. The first cooldown and the proposal duration are fixed values, while the regular
 * cooldown comes from a formula. Init must run before GetCooldownValue reads that formula.
 */
using Framework;
using Kingdom.Application.Formula;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using TPLib.Debugging;
using UnityEngine;

namespace Kingdom.Run.Neighbourhood
{
    public class NeighbourRecruitmentCooldownSetting
    {
        [SerializeField] private int firstCooldown = 365;
        [SerializeField] Formula cooldownFormula;

        [Header("New Recruitment proposal timer setting")]
        [SerializeField] int newRecruitmentProposalTimer = 30;
        
        public void Init()
        {
            cooldownFormula.Init();
        }
        public int GetFirstCooldownValue()
        {
            return firstCooldown;
        }
        
        public int GetCooldownValue()
        {
            // Town parameters are loaded into the expression before it is read; the result is
            // floored, so 12.9 gives 12 days.
            FormulaManager.FindGenericTownParameters(cooldownFormula.Expression);
            return Mathf.FloorToInt(cooldownFormula.Expression.Value);
            
        }
        
        
        public int GetNewRecruitmentProposalTimer()
        {
            return newRecruitmentProposalTimer;
        }

    }
}
