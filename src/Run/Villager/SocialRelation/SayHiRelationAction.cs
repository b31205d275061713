/*
 * Action that, once paid for, starts an encounter between the two chosen villagers through
 * SocialRelationOwner.
 */
using System;
using Kingdom.Run.Resource;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.SocialRelation
{
    [System.Serializable]
    public class SayHiRelationAction : RelationAction
    {
        public override bool CanTriggerAction()
        {
            if (base.CanTriggerAction() && MainVillager != null && SecondVillager != null)
            {
                return true;
            }

            return false;
        }

        public override void TriggerAction()
        {
            // Checked again here so that a direct call cannot pay or launch without both villagers
            // and a payable cost. Payment happens before the encounter starts.
            if (CanTriggerAction())
            {
                ResourceCost.Pay();
                TPSingleton<global::Kingdom.Run.Town.TownManager>.Instance.SocialRelationOwner.LaunchEncounter(MainVillager, SecondVillager);
            }
        }
    }
}
