/*
 * Listener refreshed when a resource's production changes. MovedFrom maps the older namespace for
 * Unity.
 */
using UnityEngine.Scripting.APIUpdating;

namespace Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces
{
    [MovedFrom("Kingdom.Run.Resource.Display.Interfaces")]
    public interface IResourceProductionChangedListener
    {
        void RefreshOnProductionChanged();
    }
}
