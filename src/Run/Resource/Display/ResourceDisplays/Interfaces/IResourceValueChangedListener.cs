/*
 * Listener refreshed with a resource's new value. MovedFrom maps the older namespace for Unity.
 */
using UnityEngine.Scripting.APIUpdating;

namespace Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces
{
    [MovedFrom("Kingdom.Run.Resource.Display.Interfaces")]
    public interface IResourceValueChangedListener
    {
        void RefreshOnResourceValueChanged(int value);
    }
}
