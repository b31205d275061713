/*
 * Event contract that passes the resource amounts after a change. MovedFrom lets Unity resolve
 * references made under the older namespace.
 */
using System;
using UnityEngine.Scripting.APIUpdating;

namespace Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces
{
    [MovedFrom("Kingdom.Run.Resource.Display.Interfaces")]
    public interface IChangeResourceDisplay
    {
        event Action<ResourceAmount[]> OnResourceChanged;
    }
}
