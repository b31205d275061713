/*
 * Listener refreshed when a resource changes. MovedFrom maps the older namespace.
 */
using UnityEngine.Scripting.APIUpdating;

namespace Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces
{
    [MovedFrom("Kingdom.Run.Resource.Display.Interfaces")]
    public interface IResourceChangedListener
    {
        void RefreshOnResourceChanged();
    }
}
