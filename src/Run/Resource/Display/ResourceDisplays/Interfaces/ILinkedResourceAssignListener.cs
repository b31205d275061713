/*
 * Listener refreshed when a linked resource is assigned. MovedFrom maps the older namespace.
 */
using UnityEngine.Scripting.APIUpdating;

namespace Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces
{
    [MovedFrom("Kingdom.Run.Resource.Display.Interfaces")]
    public interface ILinkedResourceAssignListener
    {
        void RefreshOnAssign();
    }
}
