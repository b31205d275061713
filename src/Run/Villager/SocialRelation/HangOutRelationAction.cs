/*
 * Checks that both villagers are set on top of the base conditions. If so, it pays the action's
 * resource cost, then asks the town's social relation event picker to try a random event involving
 * the two villagers.
 */
using TPLib;
using UnityEngine;
using static Kingdom.Application.Generic.SettingsLinker;

namespace Kingdom.Run.Villager.SocialRelation
{
    [System.Serializable]
    public class HangOutRelationAction : RelationAction
    {
        public override bool CanTriggerAction()
        {
            return base.CanTriggerAction()
                && MainVillager != null && SecondVillager != null;
        }

        public override void TriggerAction()
        {
            if (CanTriggerAction() == true)
            {
                ResourceCost.Pay();
                TPSingleton<Town.TownManager>.Instance
                    .EventOwner.SocialRelationEventPicker.TryTriggerRandomEvent(
                    new Run.Villager.Villager[] { MainVillager, SecondVillager });
            }
        }
    }
}
