/*
 * Listener refreshed with a flag for the produced state. MovedFrom maps the older namespace for
 * Unity.
 */
using UnityEngine.Scripting.APIUpdating;

namespace Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces
{
    [MovedFrom("Kingdom.Run.Resource.Display.Interfaces")]
    public interface IResourceProducedListener
    {
        void RefreshOnProducedChanged(bool state);
    }
}
