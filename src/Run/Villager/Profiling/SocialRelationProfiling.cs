/*
 * Passes villagers by whether they have any social relation, optionally of one category, and
 * builds a tooltip that names the required relation type when one applies.
 */
using System;
using Kingdom.Run.Town;
using UnityEngine;
using static Kingdom.Run.Villager.SocialRelation.SocialRelationOwner;
using static TPLib.Localization.Localizer;

namespace Kingdom.Run.Villager.Profiling {
    [Serializable]
    public class SocialRelationProfiling : Profiling {
        public override string ShortDescription {
            get {
                return Get(this.LocaKeyPrefix + "_" + this.hasSocialRelation);
            }
        }

        [SerializeField]
        private bool hasSocialRelation;

        [SerializeField]
        [Tooltip("If a specific relation is neccessary.")]
        private EnumCategory specificRelationCategory;

        public override bool HasCharacteristic(Villager villager) {
            bool hasRelation = true;
            // When relations are required the method returns here directly, so the failure log
            // below is only reached in the no-relation branch.
            if (this.hasSocialRelation) {
                // None as the category means any relation counts; otherwise the villager needs at
                // least one relation and one of the given category.
                if (this.specificRelationCategory == EnumCategory.None) {
                    return villager.SocialRelations.Relations.Count > 0;
                } else {
                    return villager.SocialRelations.Relations.Count > 0 && villager.SocialRelations.HasRelationOfCategory(this.specificRelationCategory);
                }
            } else {
                // When no relations are required, only an empty relation list passes.
                hasRelation = villager.SocialRelations.Relations.Count == 0;
            }
            
            if (hasRelation == false && Profiling.IsLogEnabled) {
                TPLib.TPSingleton<TownManager>.Instance.VillagerOwner.Log(villager.Id + " failed the " + nameof(SocialRelationProfiling) + " (need to be " + (this.hasSocialRelation ? "extravert" : "introvert") + ")." );
            }
            return hasRelation;
        }
        
        public override string GetLocalizedTextForEventTooltip(Villager villager) {
            // The category is shown only when relations are required and a category is set;
            // otherwise only the bold relation label is returned.
            if (this.specificRelationCategory == EnumCategory.None || this.hasSocialRelation == false) {
                return "<b>"
                   + Get("EventTooltip_Relation")
                   + "</b>";
            }
            return "<b>"
                   + Get("EventTooltip_Relation")
                   + "</b>"
                   + " (<b>"
                   + Get("SocialRelation_Type_" + this.specificRelationCategory)
                   + "</b>)";
        }
    }   
}
