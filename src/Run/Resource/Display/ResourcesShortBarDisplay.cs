/*
 * Shows one ResourceDisplay per linked resource. Displays are instantiated from a prefab when
 * there are too few, and the list never shrinks; extra displays are hidden and unlinked. Resources
 * come either by Id lookup in a resources owner or as a ready array.
 */
using System.Collections.Generic;
using TPLib;
using Kingdom.Run.Resource.Display.ResourceDisplays;
using UnityEngine;

namespace Kingdom.Run.Resource.Display
{
    public class ResourcesShortBarDisplay : MonoBehaviour
    {
        /// <summary>
        /// A pool of displays matched to linked resources by index.
        /// </summary>
        [SerializeField]
        List<ResourceDisplay> resourcesDisplays = new List<ResourceDisplay>();

        [SerializeField] Resource[] refResources;
        [SerializeField] ResourceDisplay resourceDisplayPrefab;
        [SerializeField] RectTransform resourcesDisplayParent;

        public bool HasRefResources => refResources != null && refResources.Length > 0;
        public Resource[] LinkedResources { get; private set; }

        public void ChangeLinkedResources(ResourcesOwner newResourcesOwner)
        {
            if (!HasRefResources)
            {
                Debug.LogError($"The {nameof(ResourcesShortBarDisplay)} should have {nameof(refResources)} if you try to set it with a {nameof(ResourcesOwner)}.");
                return;
            }

            if (newResourcesOwner == null)
            {
                // A null owner empties the bar, which hides and unlinks every display.
                ChangeLinkedResources(new Resource[0]);
                return;
            }

            LinkedResources = new Resource[refResources.Length];
            for (int i = 0; i < refResources.Length; i++)
            {
                LinkedResources[i] = newResourcesOwner.GetResourceById(refResources[i].Id);
            }

            Refresh();
        }

        public void ChangeLinkedResources(Resource[] newResources)
        {
            if (newResources == null)
            {
                return;
            }

            LinkedResources = newResources;
            Refresh();
        }

        protected void RelinkResourcesDisplays()
        {
            for (int i = 0; i < resourcesDisplays.Count; i++)
            {
                // A display past the end of the resources is hidden and linked to null, which
                // unsubscribes it from its previous resource.
                resourcesDisplays[i].gameObject.SetActive(i < LinkedResources.Length);
                resourcesDisplays[i].ChangeLinkedResource(i < LinkedResources.Length ? LinkedResources[i] : null);
            }
        }

        protected void Refresh()
        {
            // The pool is grown first, so that relinking finds a display for every resource index.
            CheckEnoughResourceDisplay(LinkedResources.Length);
            RelinkResourcesDisplays();
        }

        protected void CheckEnoughResourceDisplay(int resourcesNeededCount)
        {
            if (resourcesDisplays.Count < resourcesNeededCount)
            {
                // For example, 2 displays and 5 resources needed gives 3 new instances under the
                // parent.
                int counter = resourcesNeededCount - resourcesDisplays.Count;
                for (int i = 0; i < counter; i++)
                {
                    resourcesDisplays.Add(Instantiate(resourceDisplayPrefab, resourcesDisplayParent));
                }
            }
        }

        private void Start()
        {
            // Self-linking from the town happens only when nothing was linked beforehand.
            if (HasRefResources && LinkedResources == null)
            {
                ChangeLinkedResources(Town.TownManager.Instance.ResourcesOwner);
            }
        }
    }
}
