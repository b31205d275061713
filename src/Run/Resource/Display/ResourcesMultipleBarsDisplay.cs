/*
 * Spreads a set of linked resources over several short bar displays. Each bar either accepts only
 * resources whose Id is on its restricted list, or, if the list is empty, accepts any resource it
 * does not already hold. Refresh clears every bar, gives each resource to the first bar that
 * accepts it, pushes each bar's resources into its ResourcesShortBarDisplay, hides empty bars and
 * then refreshes the localized fonts. Resources that no bar accepts are not shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TPLib;
using TPLib.Localization.Fonts;
using UnityEngine;

namespace Kingdom.Run.Resource.Display
{
    public class ResourcesMultipleBarsDisplay : MonoBehaviour
    {
        /// <summary>
        /// Pairs one short bar display with the Ids it may show and the resources gathered for it
        /// during the current refresh.
        /// </summary>
        [Serializable]
        public class ResourcesShortBarDisplayRestrictedResources
        {
            [SerializeField] ResourcesShortBarDisplay resourcesShortBarDisplay;
            [SerializeField] List<Resource> restrictedResources = new List<Resource>();

            public bool HasRestrictedResources => RestrictedResources != null && RestrictedResources.Count > 0;
            public List<Resource> RestrictedResources => restrictedResources;
            public List<Resource> CurrentResources { get; } = new List<Resource>();

            public ResourcesShortBarDisplay ResourcesShortBarDisplay => resourcesShortBarDisplay;

            public bool AddResource(Resource newResource)
            {
                if (CanAddResource(newResource))
                {
                    CurrentResources.Add(newResource);
                    return true;
                }

                return false;
            }

            public void Clear()
            {
                CurrentResources.Clear();
            }

            public bool CanAddResource(Resource newResource)
            {
                if (HasRestrictedResources)
                {
                    // A restricted bar matches by Id only, so it can accept the same resource more
                    // than once.
                    return RestrictedResources.Find(resource => resource.Id == newResource.Id) != null;
                }
                else
                {
                    // An unrestricted bar rejects a resource whose Id it already holds.
                    return !CheckHasCurrentResource(newResource);
                }
            }

            public void RefreshDisplay()
            {
                ResourcesShortBarDisplay.ChangeLinkedResources(CurrentResources.ToArray());
                // A bar that received nothing is hidden.
                ResourcesShortBarDisplay.gameObject.SetActive(CurrentResources.Count > 0);
            }

            protected bool CheckHasCurrentResource(Resource newResource)
            {
                return CurrentResources.Find(resource => resource.Id == newResource.Id) != null;
            }
        }

        [SerializeField] Resource[] refResources;
        [SerializeField] ResourcesShortBarDisplayRestrictedResources[] resourcesShortBarDisplays;
        [SerializeField] SimpleFontLocalizedParent simpleFontLocalizedParent;

        public bool HasRefResources => refResources != null && refResources.Length > 0;
        public Resource[] LinkedResources { get; private set; }

        public void ChangeLinkedResources(ResourcesOwner newResourcesOwner)
        {
            if (!HasRefResources)
            {
                Debug.LogError($"The {nameof(ResourcesMultipleBarsDisplay)} should have {nameof(refResources)} if you try to set it with a {nameof(ResourcesOwner)}.");
                return;
            }

            if (newResourcesOwner == null)
            {
                // A null owner clears every bar through an empty array.
                ChangeLinkedResources(new Resource[0]);
                return;
            }

            // Resources are looked up by Id in the same order as refResources, which sets the
            // order in which bars are filled.
            LinkedResources = new Resource[refResources.Length];
            for (int i = 0; i < refResources.Length; i++)
            {
                LinkedResources[i] = newResourcesOwner.GetResourceById(refResources[i].Id);
            }

            Refresh();
        }

        public void ChangeLinkedResources(Resource[] newResources)
        {
            // A null array is ignored and the previous resources stay linked.
            if (newResources == null)
            {
                return;
            }

            LinkedResources = newResources;
            Refresh();
        }

        protected void Refresh()
        {
            int counter = 0;
            // The bars are cleared first, so earlier assignments do not linger.
            for (counter = 0; counter < resourcesShortBarDisplays.Length; counter++)
            {
                resourcesShortBarDisplays[counter].Clear();
            }

            for (int linkedResourceCounter = 0; linkedResourceCounter < LinkedResources.Length; linkedResourceCounter++)
            {
                for (counter = 0; counter < resourcesShortBarDisplays.Length; counter++)
                {
                    // First fit: with bar A restricted to Gold and bar B unrestricted, the list
                    // Gold, Wood puts Gold in A, and Wood, rejected by A, goes to B.
                    if (resourcesShortBarDisplays[counter].AddResource(LinkedResources[linkedResourceCounter]))
                    {
                        break;
                    }
                }
            }

            for (counter = 0; counter < resourcesShortBarDisplays.Length; counter++)
            {
                resourcesShortBarDisplays[counter].RefreshDisplay();
            }

            simpleFontLocalizedParent?.RefreshChildren();
        }

        private void Start()
        {
            // Start only links from the town when nothing was linked earlier, so an earlier
            // external call is not overwritten.
            if (HasRefResources && LinkedResources == null)
            {
                ChangeLinkedResources(Town.TownManager.Instance.ResourcesOwner);
            }
        }
    }
}
