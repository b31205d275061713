/*
 * Presents a set of resources as one resource whose value is their sum. Init swaps each configured
 * member for the live instance with the same id from the town's resource owner. It also subscribes
 * to each member's changes, so the group's value follows them. Copy clones the members as separate
 * Resource instances for the copied group.
 */
using System.Collections.Generic;
using System.Linq;
using Framework.Save;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Resource
{
    [CreateAssetMenu(menuName = "Kingdom/Resource/New Resource Group", fileName = "ResourceGroup 01")]
    public class ResourceGroup : Resource
    {
        #region Fields
        [SerializeField] private Resource[] groupedResources = default;
        #endregion

        #region Properties
        public Resource[] GroupedResources => groupedResources;
        #endregion

        #region Methods
        /// <summary>
        /// Needs TownManager with its resources registered, and each member id must resolve to a
        /// live resource. Calling Init twice subscribes twice.
        /// </summary>
        public override void Init(ISerializedData serializedData = null)
        {
            base.Init(serializedData);

            Resource currentResource = default;
            for (int i = 0; i < groupedResources.Length; i++)
            {
                currentResource = TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(groupedResources[i].Id);
                currentResource.OnResourceChanged += ResourceChanged;
                currentResource.OnValueChanged += UpdateCurrentValue;
                groupedResources[i] = currentResource;
            }
        }

        /// <summary>
        /// Ignores the passed value and re-sums all members, so values 3 and 4 give 7. Listeners
        /// still hear about the change through the forwarded OnResourceChanged.
        /// </summary>
        private void UpdateCurrentValue(int newValue)
            => CurrentValue = groupedResources.Sum((x) => x.CurrentValue);

        public override void Copy(Resource resourceToCopy)
        {
            base.Copy(resourceToCopy);
            ResourceGroup group = resourceToCopy as ResourceGroup;

            groupedResources = new Resource[group.groupedResources.Length];
            Resource currentResource = default;
            for (int i = 0; i < group.groupedResources.Length; i++)
            {
                currentResource = CreateInstance<Resource>();
                currentResource.Copy(group.groupedResources[i]);
                groupedResources[i] = currentResource;
            }
        }

        /// <summary>
        /// Returns true when at least one member's value equals its max stock, not when all of them
        /// do.
        /// </summary>
        public bool HasResourceFullStock()
        {
            for (int i = 0; i < groupedResources.Length; i++)
            {
                if (groupedResources[i].CurrentValue == groupedResources[i].CurrentMaxStock)
                    return true;
            }

            return false;
        }

        public List<Resource> GetFullStockedResources()
        {
            List<Resource> fullStockedResources = new List<Resource>();

            for (int i = 0; i < groupedResources.Length; i++)
            {
                if (groupedResources[i].CurrentValue == groupedResources[i].CurrentMaxStock)
                    fullStockedResources.Add(groupedResources[i]);
            }

            return fullStockedResources;
        }

        /// <summary>
        /// Matches by id, so both copies and live instances of a member count.
        /// </summary>
        public bool IsThisResourceBelongToGroup(Resource resource)
            => GroupedResources.Any(groupedResource => groupedResource.Id == resource.Id);
        #endregion
    }
}
