/*
 * Listener refreshed with the new maximum stock value. MovedFrom maps the older namespace for
 * Unity.
 */
using UnityEngine.Scripting.APIUpdating;

namespace Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces
{
    [MovedFrom("Kingdom.Run.Resource.Display.Interfaces")]
    public interface IResourceMaxStockChangedListener
    {
        void RefreshOnMaxStockChanged(int value);
    }
}
