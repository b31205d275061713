/*
 * Tracks how much each source contributes to one resource, grouped by production category.
 * TryUpdateProduction is the only write path here: it records a source's new amount in Productions
 * and keeps the running per-category and overall totals in step by subtracting the old amount
 * before adding the new one. The category getters read those running totals through
 * GetTypeProduction, leaving out any listed sub-categories. CurrentBaseProd is a separate counter
 * changed only by IncreaseBaseProd.
 */
using System;
using System.Linq;
using Kingdom.Application.Generic;

namespace Kingdom.Run.Resource
{
    [Serializable]
    public class ResourceProduction
    {
        public int CurrentBaseProd { get; private set; }
        
        public ResourceSourcesDictionary Productions { get; set; } = new ResourceSourcesDictionary();

        /// <summary>
        /// Categories nest through EnumSubCategoryOf, and a member may sit under two parents, as
        /// CastleProd does under BuildingProduction and Castle; numeric values do not follow
        /// declaration order.
        /// </summary>
        public enum ResourceProductionType
        {
            BuildingProduction = 0,
            BuildingConsumption = 1,
            Traits = 2,
            Needs = 3,
            Couples = 4,
            Taxes = 5,
            [EnumSubCategoryOf(Taxes)] ArtisanTaxes = 19,
            [EnumSubCategoryOf(Taxes)] NobleTaxes = 20,
            [EnumSubCategoryOf(Taxes)] PeasantTaxes = 21,
            Classes = 6,
            [EnumSubCategoryOf(Classes)] Peasant = 7,
            [EnumSubCategoryOf(Classes)] Noble = 8,
            [EnumSubCategoryOf(Classes)] Artisan = 9,
            Castle = 10,
            [EnumSubCategoryOf(BuildingProduction)] [EnumSubCategoryOf(Castle)] CastleProd = 11,
            [EnumSubCategoryOf(BuildingConsumption)] [EnumSubCategoryOf(Castle)] CastleConso = 12,
            [EnumSubCategoryOf(Couples)] MadlyInLoveCouples = 13,
            [EnumSubCategoryOf(Couples)] InLoveCouples = 14,
            [EnumSubCategoryOf(Couples)] InfatuatedCouples = 15,
            [EnumSubCategoryOf(Couples)] LovelessCouples = 16,
            [EnumSubCategoryOf(BuildingConsumption)] IllicitBuildingConsumption = 17,
            
            Total = 18
        }

        /// <summary>
        /// Adds rather than replaces: passing 3 twice from zero leaves 6, and a negative argument
        /// lowers the value.
        /// </summary>
        public void IncreaseBaseProd(int newBaseProd) => CurrentBaseProd += newBaseProd;

        /// <summary>
        /// Calling with no arguments passes an empty array, not null, so GetTypeProduction sums the
        /// category's own total plus every sub-category total, skipping only the listed sub-types.
        /// </summary>
        public int GetBuildingConsumption(params ResourceProductionType[] unauthorizedSubTypes) =>
            Productions.GetTypeProduction(ResourceProductionType.BuildingConsumption, unauthorizedSubTypes);

        public int GetBuildingProduction(params ResourceProductionType[] unauthorizedSubTypes) =>
            Productions.GetTypeProduction(ResourceProductionType.BuildingProduction, unauthorizedSubTypes);
        
        public int GetArtisanProduction(params ResourceProductionType[] unauthorizedSubTypes) =>
            Productions.GetTypeProduction(ResourceProductionType.Artisan, unauthorizedSubTypes);

        public int GetPeasantProduction(params ResourceProductionType[] unauthorizedSubTypes) =>
            Productions.GetTypeProduction(ResourceProductionType.Peasant, unauthorizedSubTypes);

        public int GetNobleProduction(params ResourceProductionType[] unauthorizedSubTypes) =>
            Productions.GetTypeProduction(ResourceProductionType.Noble, unauthorizedSubTypes);

        public int GetCoupleProduction(params ResourceProductionType[] unauthorizedSubTypes) =>
            Productions.GetTypeProduction(ResourceProductionType.Couples, unauthorizedSubTypes);

        public int GetNeedProduction(params ResourceProductionType[] unauthorizedSubTypes) =>
            Productions.GetTypeProduction(ResourceProductionType.Needs, unauthorizedSubTypes);

        public int GetTraitProduction(params ResourceProductionType[] unauthorizedSubTypes) =>
            Productions.GetTypeProduction(ResourceProductionType.Traits, unauthorizedSubTypes);

        public int GetTaxesProduction(params ResourceProductionType[] unauthorizedSubTypes) =>
            Productions.GetTypeProduction(ResourceProductionType.Taxes, unauthorizedSubTypes);

        public int GetMadlyInLoveCouplesProduction(params ResourceProductionType[] unauthorizedSubTypes) =>
            Productions.GetTypeProduction(ResourceProductionType.MadlyInLoveCouples, unauthorizedSubTypes);

        public int GetInfatuatedCouplesProduction(params ResourceProductionType[] unauthorizedSubTypes) =>
            Productions.GetTypeProduction(ResourceProductionType.InfatuatedCouples, unauthorizedSubTypes);

        public int GetLovelessCouplesProduction(params ResourceProductionType[] unauthorizedSubTypes) =>
            Productions.GetTypeProduction(ResourceProductionType.LovelessCouples, unauthorizedSubTypes);

        public int GetTotalProduction() => 
            Productions.GetTotalProduction();
        
        /// <summary>
        /// Each getter here folds in its sub-categories, so CastleProd counts through
        /// BuildingProduction; a category whose sources cancel to zero reads as no production.
        /// </summary>
        public bool HasProduction() =>
            GetBuildingProduction() != 0
            || GetBuildingConsumption() != 0
            || GetNeedProduction() != 0
            || GetTraitProduction() != 0
            || GetCoupleProduction() != 0
            || GetTaxesProduction() != 0
            || GetArtisanProduction() != 0
            || GetPeasantProduction() != 0
            || GetNobleProduction() != 0;

        /// <summary>
        /// Returns false only when the source already holds exactly this amount, leaving totals
        /// untouched; otherwise returns true after the entry is written or removed.
        /// </summary>
        public bool TryUpdateProduction(UniqueIdentifier uniqueIdentifier, int amount,
            ResourceProductionType type)
        {
            // Creates the category list and its zero running total on first use, so the lookups
            // below cannot miss.
            if (!Productions.ContainsKey(type))
            {
                Productions.AddType(type);
            }
            if (Productions.ContainsKey(type) && Productions[type].Contains(uniqueIdentifier) &&
                Productions[type][uniqueIdentifier].GetAmount() == amount)
            {
                return false;
            }

            // Takes the old amount out of the running totals first, so the totals change by the
            // difference: an existing 5 replaced by 8 subtracts 5 then adds 8, a net +3.
            if (Productions[type].Contains(uniqueIdentifier))
            {
                Productions.DecreaseTypeProduction(type, Productions[type][uniqueIdentifier].GetAmount());
            }
            // The indexer creates a zero-amount entry for an unknown source, so this line both
            // adds and updates.
            Productions[type][uniqueIdentifier].ChangeAmount(amount);
            
            // int.MinValue acts as a removal marker: the entry is dropped, and because its old
            // amount was already subtracted it no longer counts in any total.
            if (Productions[type][uniqueIdentifier].GetAmount() == int.MinValue)
            {
                Productions[type].Remove(uniqueIdentifier);
            }
            else
            {
                Productions.IncreaseTypeProduction(type, Productions[type][uniqueIdentifier].GetAmount());
            }

            return true;
        }
    }
}
