/*
 * Checks the couple each time an adultery relation is added to one. It becomes met when the owner
 * and partner together hold at least minimumAmountOfAdultery adultery relations. isValid is
 * overwritten by every couple that passes the pre-filter, so a later couple can turn it back to
 * false before the condition is met.
 */
using System;
using System.Linq;
using Kingdom.Run.Couple;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.SocialRelation;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    public class CoupleWithAdulteryRelationsCondition : ObjectiveCondition
    {
        [SerializeField] private int minimumAmountOfAdultery;
        
        private bool isValid;
        
        protected override bool CheckConditionMet()
        {
            return isValid;
        }

        protected override void RegisterEvents()
        {
            MarriedCouple.OnAnAdulteryRelationAdded += CheckAdulteryInCouple;
        }

        protected override void UnregisterEvents()
        {
            MarriedCouple.OnAnAdulteryRelationAdded -= CheckAdulteryInCouple;
        }

        private void CheckAdulteryInCouple(MarriedCouple couple)
        {
            if (IsConditionMet)
                return;

            // Couples without a partner are skipped, since both relation lists are needed.
            if (couple.Partner == null)
                return;
            
            Villager.Villager owner = couple.Owner;
            Villager.Villager partner = couple.Partner;

            var ownerRelations = owner.SocialRelations.Relations;
            var partnerRelations = partner.SocialRelations.Relations;

            // Pre-filter on total relation counts, each reduced by one; for example, a minimum of
            // 3 with 2 and 3 relations gives 1 + 2 = 3, so the adultery count runs. Couples that
            // fail it leave isValid as it was.
            if (ownerRelations.Count - 1 + (partnerRelations.Count - 1) >= minimumAmountOfAdultery)
            {
                int adulteryRelationsOwner = ownerRelations.Count(x => x.Category == SocialRelationOwner.EnumCategory.Adultery);
                int adulteryRelationsPartner = partnerRelations.Count(x => x.Category == SocialRelationOwner.EnumCategory.Adultery);
                
                // Example: 1 adultery relation for the owner and 2 for the partner meet a minimum
                // of 3.
                isValid = (adulteryRelationsOwner + adulteryRelationsPartner) >= minimumAmountOfAdultery;
                LinkedObjective.Owner.Log($"Achievement/Objective {LinkedObjective.Id}, New Adultery Relation in couple {couple.Id}, progression : {adulteryRelationsOwner + adulteryRelationsPartner}/{minimumAmountOfAdultery}");
                UpdateConditionProgress();
            }
        }
    }
}
