/*
 * Holds the runtime set of resources for an owner asset and is the entry point for changing their
 * values. Init builds new copies of each referenced Resource or ResourceGroup, stored in parallel
 * with ResourceIds, and every id lookup relies on that pairing, so Init must run before other
 * members. Increase and use calls change a resource through its ChangeValue, log, and raise
 * OnResourceAdded or OnResourceUsed with the reported change. Save data is an array in the same
 * order as the references, and the static console commands act on the TownManager's owner.
 */
using System;
using Kingdom.Run.Town;
using Framework;
using Framework.Save;
using UnityEngine;
using TPLib.Debugging.Console;
using System.Linq;
using Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.Extensions;

namespace Kingdom.Run.Resource
{
    [CreateAssetMenu(fileName = "Resource Owner 01", menuName = "Kingdom/Resource/New ResourceOwner", order = 0)]
    public class ResourcesOwner : Owner, ISerializable
    {
        [SerializeField] Resource[] resourceReferences;

        /// <summary>
        /// Parallel to Resources: the id at index i belongs to the resource at index i.
        /// </summary>
        public string[] ResourceIds { get; private set; }

        public Resource[] Resources { get; private set; }

        /// <summary>
        /// The runtime copies among Resources that are ResourceGroups, the same instances,
        /// collected during Init.
        /// </summary>
        public ResourceGroup[] ResourceGroups { get; private set; }

        /// <summary>
        /// Both events start with an empty handler so they can be raised without a null check.
        /// </summary>
        public event Action<string, int> OnResourceAdded = (a, b) => { };
        public event Action<string, int> OnResourceUsed = (a, b) => { };

        /// <summary>
        /// True while the current value differs from max stock.
        /// </summary>
        public bool CanIncreaseResource(string resourceId)
        {
            Resource currentResource = Resources[Array.IndexOf(ResourceIds, resourceId)];
            return currentResource.CurrentValue != currentResource.CurrentMaxStock;
        }

        public override void Copy(Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);
            ResourcesOwner copiedOwner = ownerToCopy as ResourcesOwner;

            // The instance id suffix gives each copy a distinct name.
            name = copiedOwner.name + GetInstanceID();

            // The reference array is shared with the source owner, not cloned; Init later makes
            // fresh Resource copies from it.
            resourceReferences = copiedOwner.resourceReferences;
            canDebugLogResourceDisplayRefresh = copiedOwner.canDebugLogResourceDisplayRefresh;
            canDebugLogResourceDisplayRegister = copiedOwner.canDebugLogResourceDisplayRegister;
            canDebugLogResourceCostDisplayRefresh = copiedOwner.canDebugLogResourceCostDisplayRefresh;
        }

        /// <summary>
        /// Linear search by id; an unknown id yields index -1 and the array access throws
        /// IndexOutOfRangeException.
        /// </summary>
        public Resource GetResourceById(string resourceId)
        {
            return Resources[Array.IndexOf(ResourceIds, resourceId)];
        }

        public int IncreaseResource(string resourceId, int amount)
        {
            // Negative amounts are refused with a warning and report 0; decreases go through
            // UseResource.
            if (amount < 0)
            {
                LogWarning($"{name} tries to increase resource {resourceId} by {amount} (negative value !).");
                return 0;
            }

            // deltaValue is the change reported by the resource, which the event and the caller
            // receive instead of the requested amount.
            int deltaValue = GetResourceById(resourceId).ChangeValue(amount);
            
            Log(
                $"{name} tries to increase resource {resourceId} by {amount}, now at {GetResourceById(resourceId).CurrentValue}.");
            // Only a positive change raises OnResourceAdded, so an increase that changes nothing
            // is silent.
            if (deltaValue > 0)
            {
                OnResourceAdded(resourceId, deltaValue);
            }

            return deltaValue;
        }

        /// <summary>
        /// Same guard as IncreaseResource but without a warning or an event; returns the change
        /// reported by ChangeMaxStock.
        /// </summary>
        public int IncreaseResourceMaxStock(string resourceId, int amount)
        {
            if (amount < 0)
            {
                return 0;
            }

            int deltaValue = GetResourceById(resourceId).ChangeMaxStock(amount);
            
            Log(
                $"{name} tries to increase max stock of resource {resourceId} by {amount}, now at {GetResourceById(resourceId).CurrentMaxStock}.");

            return deltaValue;
        }

        public override void Init(ISerializedData serializedData = null)
        {
            base.Init(serializedData);

            // Both arrays are reallocated, so calling Init again replaces every runtime resource.
            Resources = new Resource[resourceReferences.Length];
            ResourceIds = new string[resourceReferences.Length];

            // Checks if a resource is created based on a ResourceGroup scriptableObject
            // And make a list of those.
            var resourceGroups = new System.Collections.Generic.List<ResourceGroup>();
            
            
            for (int i = 0; i < resourceReferences.Length; i++)
            {
                if (resourceReferences[i] == null)
                {
                    LogError($"{name} resource ({resourceReferences[i]}) is null.");
                }

                ResourceIds[i] = resourceReferences[i].Id;
                
                // Each entry gets a new instance of the matching type, filled by Copy from the
                // reference and then given the save data through Init.
                Resources[i] = resourceReferences[i] is ResourceGroup
                    ? ScriptableObject.CreateInstance<ResourceGroup>()
                    : ScriptableObject.CreateInstance<Resource>();
                Resources[i].Copy(resourceReferences[i]);
                Resources[i].Init(serializedData);
                
                // The check runs on the new instance, so ResourceGroups holds runtime copies
                // rather than the referenced assets.
                if (Resources[i] is ResourceGroup resourceGroup)
                {
                    resourceGroups.Add(resourceGroup);
                }

                Log($"{name} inited resource {Resources[i].Id} at {Resources[i].CurrentValue}.");
            }

            ResourceGroups = resourceGroups.ToArray();
        }

        /// <summary>
        /// Negates amount and passes it to ChangeValue; any non-zero reported change raises
        /// OnResourceUsed with that value as returned, sign included.
        /// </summary>
        public int UseResource(string resourceId, int amount)
        {
            if (amount < 0)
            {
                LogWarning($"{name} tries to use {amount} of resource {resourceId} (negative value !).");
                return 0;
            }

            int deltaValue = GetResourceById(resourceId).ChangeValue(amount * -1);

            Log(
                $"{name} tries to use {amount} of resource {resourceId}, now at {GetResourceById(resourceId).CurrentValue}.");
            if (deltaValue != 0)
            {
                OnResourceUsed(resourceId, deltaValue);
            }

            return deltaValue;
        }

        public bool HasResourceProduced(string resourceId) => GetResourceById(resourceId).IsProduced;

        // This is used for ResourceGroup, as it gets a resource group in the input resource
        // but display every resources that aren't in a group, plus the group itself, if every resource of a group is detected in the input resource.
        public Resource[] FilterByResourceGroups(Resource[] inputResources)
        {
            var toReturnResourceList = new System.Collections.Generic.List<Resource>();
            toReturnResourceList.AddRange(inputResources);
            
            // Example: a group of Wood and Stone with input [Wood, Stone, Gold] completes on
            // Stone, giving [Gold, group]; with input [Wood, Gold] the group never completes and
            // the input comes back unchanged.
            foreach (var resourceGroup in ResourceGroups)
            {
                // Members of this group not yet seen in the input; the group is added only once
                // this list empties.
                var resourceGroupBuildingFormulas = new System.Collections.Generic.List<Resource>();
                resourceGroupBuildingFormulas.AddRange(resourceGroup.GroupedResources);
                
                foreach (var inputResource in inputResources)
                {
                    if (resourceGroup.IsThisResourceBelongToGroup(inputResource))
                    {
                        var previous = resourceGroupBuildingFormulas.Find(x => x.Id == inputResource.Id);
                        resourceGroupBuildingFormulas.Remove(previous);

                        if (resourceGroupBuildingFormulas.Count == 0)
                        {
                            toReturnResourceList.Add(resourceGroup);
                            foreach (var resourceGroupGroupedResource in resourceGroup.GroupedResources)
                            {
                                // Only the first result entry with each member's id is removed.
                                var currentItem = toReturnResourceList.Find(x => x.Id == resourceGroupGroupedResource.Id);
                                if (currentItem != null)
                                {
                                    toReturnResourceList.Remove(currentItem);
                                }
                            }
                            // Stops scanning the input once the group is complete, so it is added
                            // at most once per call.
                            break;
                        }
                    }
                }
            }
            return toReturnResourceList.ToArray();
        }

        #region Editor debug

        // Property always inited before any MB
        public bool CanDebugLogResourceDisplayRefresh => canDebugLogResourceDisplayRefresh;
        
        public bool CanDebugLogResourceDisplayRegister => canDebugLogResourceDisplayRegister;
        
        public bool CanDebugLogResourceCostDisplayRefresh => canDebugLogResourceCostDisplayRefresh;

        [SerializeField] bool canDebugLogResourceDisplayRefresh;
        [SerializeField] bool canDebugLogResourceDisplayRegister;
        [SerializeField] bool canDebugLogResourceCostDisplayRefresh;

        #endregion

        #region Console commands

        /// <summary>
        /// Console commands are static and act on the TownManager singleton's owner, not on this
        /// instance.
        /// </summary>
        [DevConsoleCommand("ResourceGet")]
        public static void DBG_ResourceGet([StringConverter(typeof(StringToResourceIdConverter))] string resourceId)
        {
            TPLib.TPSingleton<TPLib.Debugging.DebugManager>.Instance.LogDevConsole(TPLib.TPSingleton<TownManager>.Instance
                .ResourcesOwner
                .GetResourceById(resourceId).CurrentValue);
        }

        [DevConsoleCommand("ResourceUse")]
        public static void DBG_ResourceUse([StringConverter(typeof(StringToResourceIdConverter))] string resourceId,
            int amount)
        {
            TPLib.TPSingleton<TownManager>.Instance.ResourcesOwner.UseResource(resourceId, amount);
            TPLib.TPSingleton<TPLib.Debugging.DebugManager>.Instance.LogDevConsole(TPLib.TPSingleton<TownManager>.Instance
                .ResourcesOwner
                .GetResourceById(resourceId).CurrentValue);
        }

        [DevConsoleCommand("ResourceIncrease")]
        public static void DBG_ResourceIncrease([StringConverter(typeof(StringToResourceIdConverter))] string resourceId,
            int amount)
        {
            TPLib.TPSingleton<TownManager>.Instance.ResourcesOwner.IncreaseResource(resourceId, amount);
            TPLib.TPSingleton<TPLib.Debugging.DebugManager>.Instance.LogDevConsole(TPLib.TPSingleton<TownManager>.Instance
                .ResourcesOwner
                .GetResourceById(resourceId).CurrentValue);
        }

        [DevConsoleCommand("ResourceIncreaseMaxStock")]
        public static void DBG_ResourceIncreaseMaxStock(
            [StringConverter(typeof(StringToResourceIdConverter))] string resourceId)
        {
            TPLib.TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourceId).IncreaseMaxStock(false);
        }

        [DevConsoleCommand("ResourceReplenishEverything")]
        public static void DBG_ResourceReplenishEverything(int amount = 10000)
        {
            // Max stock is raised before the value, so the value increase is applied against the
            // larger stock; the default adds 10000 to both.
            for (int i = 0; i < TPLib.TPSingleton<TownManager>.Instance.ResourcesOwner.Resources.Length; i++)
            {
                TPLib.TPSingleton<TownManager>.Instance.ResourcesOwner.IncreaseResourceMaxStock(TPLib.TPSingleton<TownManager>.Instance
                    .ResourcesOwner
                    .Resources[i]
                    .Id, amount);
                TPLib.TPSingleton<TownManager>.Instance.ResourcesOwner.IncreaseResource(TPLib.TPSingleton<TownManager>.Instance
                    .ResourcesOwner
                    .Resources[i].Id, amount);
            }
        }

        [DevConsoleCommand("ResourceGetProducers")]
        public static void DBG_ResourceGetProducers(
            [StringConverter(typeof(StringToResourceIdConverter))] string resourceId)
        {
            // Builds an indented listing, one bullet per production category and a nested bullet
            // per source with its amount, sent to both the Unity log and the dev console.
            var myString =
                new System.Text.StringBuilder("Production sources of " + resourceId + " :").AppendLine();

            foreach (var productionType in TPLib.TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourceId).ResourceProduction.Productions)
            {
                myString.AppendDblSpace().Append("*").AppendSpace();
                myString.Append("Production from " + productionType.Key + " :").AppendLine();

                for (int i = 0; i < productionType.Value.Count; i++)
                {
                    myString.AppendDblSpace().AppendDblSpace().Append("*").AppendSpace();
                    myString.Append(productionType.Value[i].GetSource() + " produce ");
                    myString.Append(productionType.Value[i].GetAmount()).AppendLine();
                }

                myString.AppendLine();
            }

            UnityEngine.Debug.Log(myString.ToString());
            TPLib.TPSingleton<TPLib.Debugging.DebugManager>.Instance.LogDevConsole(myString.ToString());
        }

        #endregion

        #region Save

        /// <summary>
        /// Matches saved entries to resources by position, so Init must have built Resources, and
        /// the saved array must follow the same order with at least as many entries.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            var resourcesOwnerSerialized = serializedData as ResourcesOwnerSerialized;
            for (int i = 0; i < Resources.Length; i++)
            {
                Resources[i].Deserialize(resourcesOwnerSerialized.ResourcesSerialized[i]);
            }
        }

        /// <summary>
        /// Writes one entry per resource in Resources order, which is the order of
        /// resourceReferences and the order Deserialize reads back.
        /// </summary>
        public ISerializedData Serialize()
        {
            var resourcesSerialized = new Resource.ResourceSerialized[Resources.Length];
            for (int i = 0; i < Resources.Length; i++)
            {
                resourcesSerialized[i] = Resources[i].Serialize() as Resource.ResourceSerialized;
            }

            return new ResourcesOwnerSerialized()
            {
                ResourcesSerialized = resourcesSerialized
            };
        }

        public class ResourcesOwnerSerialized : ISerializedData
        {
            public Resource.ResourceSerialized[] ResourcesSerialized { get; set; }
        }

        #endregion
    }

    public class StringToResourceIdConverter : StringToStringCollectionEntryConverter
    {
        /// <summary>
        /// Builds a new list from the TownManager owner's ResourceIds on each access, for the
        /// console's resource id argument.
        /// </summary>
        protected override System.Collections.Generic.List<string> Entries =>
            new System.Collections.Generic.List<string>(TPLib.TPSingleton<TownManager>.Instance.ResourcesOwner.ResourceIds);
    }
}
