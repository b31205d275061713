/*
 * Settings asset that groups the recruitment cooldown setting, the recruit and reroll costs, and
 * the starting number of rerolls, limited to the range 1–99 in the inspector. Init prepares the
 * three formulas, and NeighbourRecruitment.Init calls it before any cooldown or cost is read.
 */
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using UnityEngine;


namespace Kingdom.Run.Neighbourhood
{
    [CreateAssetMenu(fileName = "Neighbour Recruitment Settings", menuName = "Kingdom/Neighbourhood/Neighbour Recruitment Settings")]
    public class NeighbourRecruitmentSettings : SerializedScriptableObject
    {
        [SerializeField] NeighbourRecruitmentCooldownSetting cooldownSetting    ;
        [SerializeField] NeighbourRecruitmentRecruitCost recruitCost            ;
        [SerializeField] NeighbourRecruitmentRerollCost rerollCost              ;
        
        

        [SerializeField] [Range(1, 99)] int rerollAvailableAtStart = 3; 
        
        public NeighbourRecruitmentCooldownSetting CooldownSetting => cooldownSetting;
        public NeighbourRecruitmentRecruitCost RecruitCost => recruitCost;
        public NeighbourRecruitmentRerollCost RerollCost => rerollCost;
        public int RerollAvailableAtStart => rerollAvailableAtStart;


        /// <summary>
        /// The reroll cost reads the recruit cost's value only when its own value is read, so the
        /// order of these calls does not affect that link.
        /// </summary>
        public void Init()
        {
            CooldownSetting.Init();
            RecruitCost.Init();
            RerollCost.Init();
        }
    }
}
