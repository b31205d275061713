// Replacement for the studio's TPLib library (TPLib.Yield.SharedYields): yield instructions shared instead of allocated at each wait.
using System.Collections.Generic;
using UnityEngine;

namespace TPLib.Yield
{
    public static class SharedYields
    {
        static readonly Dictionary<float, WaitForSeconds> waitForSeconds = new Dictionary<float, WaitForSeconds>();

        public static WaitForEndOfFrame WaitForEndOfFrame { get; } = new WaitForEndOfFrame();

        /// <summary>The one WaitForSeconds of this duration.</summary>
        public static WaitForSeconds WaitForSeconds(float seconds)
        {
            if (!waitForSeconds.TryGetValue(seconds, out WaitForSeconds wait))
                waitForSeconds[seconds] = wait = new WaitForSeconds(seconds);
            return wait;
        }
    }
}
