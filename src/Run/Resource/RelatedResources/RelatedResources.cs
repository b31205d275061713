/*
 * Base for a list of resources related to something, kept free of duplicate ids. Subclasses decide
 * how UpdateResources fills CurrentResources and what GetRelatedResources returns.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Kingdom.Run.Resource.RelatedResources 
{
    public abstract class RelatedResources
    {
        protected List<Resource> CurrentResources { get; set; } = new List<Resource>();


        public abstract Kingdom.Run.Resource.Resource[] GetRelatedResources();

        public abstract void UpdateResources();

        protected virtual void AddRelatedResource(Kingdom.Run.Resource.Resource resource)
        {
            if (resource == null)
                return;

            if (!HasResource(resource))
            {
                CurrentResources.Add(resource);
            }
        }

        protected virtual bool HasResource(Kingdom.Run.Resource.Resource resource)
        {
            if (resource == null)
                return false;

            // Matches by Id rather than by reference, so two objects for the same resource count
            // as one.
            return CurrentResources.Find(aResource => aResource.Id == resource.Id) != null;
        }
    }
}
