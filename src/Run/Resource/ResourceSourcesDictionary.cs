/*
 * Stores, per production category, the list of sources contributing to a resource, together with
 * running totals for each category and overall. Callers add a category with AddType, then call
 * DecreaseTypeProduction and IncreaseTypeProduction around each change to a source's amount.
 * Amounts and totals are never recomputed from each other, so they agree only while every change
 * uses that pairing.
 */
using System.Collections.Generic;
using System.Linq;
using Kingdom.Application.Generic;

namespace Kingdom.Run.Resource
{
    public class ResourceSourcesDictionary
        : Dictionary<ResourceProduction.ResourceProductionType, ResourceSourcesDictionary.ResourceSources>
    {
        
        public class ResourceSources : List<ResourceSource>
        {
            public ResourceSource this[UniqueIdentifier uId]
            {
                get
                {
                    // Sources match by the string form of their identifier, not by reference or
                    // ==. Reading an unknown identifier appends a zero-amount entry and returns
                    // it, so a read can grow the list.
                    var res = Find(x => x.GetSource().ToString() == uId.ToString());
                    if (res == null)
                    {
                        Add(new ResourceSource(uId, 0));
                        res = Find(x => x.GetSource().ToString() == uId.ToString());
                    }

                    return res;
                }
            }

            /// <summary>
            /// Unlike the indexer, this lookup never adds an entry.
            /// </summary>
            public bool Contains(UniqueIdentifier uId)
            {
                var res = Find(x => x.GetSource().ToString() == uId.ToString());
                return res != null;
            }

            /// <summary>
            /// Hides List.Remove with an identifier-based overload; only the first matching entry
            /// is removed, and an unknown identifier is ignored.
            /// </summary>
            public new void Remove(UniqueIdentifier uid)
            {
                if (Contains(uid, out var resourceSource))
                {
                    Remove(resourceSource);
                }
            }

            bool Contains(UniqueIdentifier uId, out ResourceSource resourceSource)
            {
                resourceSource = Find(x => x.GetSource().ToString() == uId.ToString());
                return resourceSource != null;
            }
        }

        public class ResourceSource
        {
            UniqueIdentifier sourceId;
            int amount;

            public ResourceSource(UniqueIdentifier id, int amount)
            {
                var uID = id;
                var Amount = amount;

                sourceId = uID;
                this.amount = Amount;
            }

            public void ChangeAmount(int newAmount)
            {
                if (amount != newAmount)
                {
                    amount = newAmount;
                }
            }

            public int GetAmount() => amount;

            public UniqueIdentifier GetSource() => sourceId;

            public bool HasSource(UniqueIdentifier id) => sourceId == id;
        }

        /// <summary>
        /// Running total per category, keyed like the dictionary itself; AddType creates both
        /// entries together.
        /// </summary>
        Dictionary<ResourceProduction.ResourceProductionType, int> typeProductions =
            new Dictionary<ResourceProduction.ResourceProductionType, int>();

        /// <summary>
        /// Dictionary.Add throws if the category already exists, so callers check ContainsKey
        /// first.
        /// </summary>
        public void AddType(ResourceProduction.ResourceProductionType type)
        {
            Add(type, new ResourceSources());
            typeProductions.Add(type, 0);
        }

        public void DecreaseTypeProduction(ResourceProduction.ResourceProductionType type, int amount)
        {
            typeProductions[type] -= amount;

            // An IllicitBuildingConsumption amount of int.MaxValue stays in its category total but
            // is kept out of the overall total; the same test in IncreaseTypeProduction keeps adds
            // and removals symmetric.
            if (type == ResourceProduction.ResourceProductionType.IllicitBuildingConsumption && amount == int.MaxValue)
            {
                return;
            }
            
            totalProduction -= amount;
        }

        int totalProduction;

        public int GetTotalProduction() => totalProduction;

        public int GetTypeProduction(ResourceProduction.ResourceProductionType type, params ResourceProduction.ResourceProductionType[] unauthorizedSubTypes)
        {
            var typeProduction = 0;
            var originalType = GetOriginalType(type);
            
            // Sums the type's own total plus each sub-category total not listed, e.g. Couples
            // excluding LovelessCouples adds the Couples, MadlyInLoveCouples, InLoveCouples and
            // InfatuatedCouples totals.
            if (unauthorizedSubTypes != null)
            {
                foreach (var dicType in typeProductions)
                {
                    if (dicType.Key.IsSubCategoryOf(type))
                    {
                        if (!unauthorizedSubTypes.Contains(dicType.Key))
                        {
                            typeProduction += dicType.Value;
                        }
                    }
                    else if (dicType.Key == type)
                    {
                        typeProduction += dicType.Value;
                    }
                }
            }
            else if(typeProductions.ContainsKey(originalType))
            {
                typeProduction = typeProductions[originalType];
            }

            
            return typeProduction;
        }

        public void IncreaseTypeProduction(ResourceProduction.ResourceProductionType type, int amount)
        {
            typeProductions[type] += amount;
            
            if (type == ResourceProduction.ResourceProductionType.IllicitBuildingConsumption && amount == int.MaxValue)
            {
                return;
            }
            
            totalProduction += amount;
        }

        /// <summary>
        /// Maps building production sub-categories to BuildingProduction and building consumption
        /// ones to BuildingConsumption, except IllicitBuildingConsumption, which keeps its own
        /// total; CastleProd resolves to BuildingProduction because that check runs first.
        /// </summary>
        ResourceProduction.ResourceProductionType GetOriginalType(ResourceProduction.ResourceProductionType resourceProductionType)
        {
            if (resourceProductionType.IsSubCategoryOf(
                    ResourceProduction.ResourceProductionType.BuildingProduction))
            {
                return ResourceProduction.ResourceProductionType.BuildingProduction;
            }

            if (resourceProductionType.IsSubCategoryOf(
                    ResourceProduction.ResourceProductionType.BuildingConsumption))
            {
                if (resourceProductionType != ResourceProduction.ResourceProductionType.IllicitBuildingConsumption)
                {
                    return ResourceProduction.ResourceProductionType.BuildingConsumption;
                }
            }

            return resourceProductionType;
        }
    }
}
