/*
 * Shows a localized warning bubble through the shared pool, using the inspector key unless another
 * key is given.
 */
using Kingdom.Application.Generic.Pool;
using TPLib;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Application.Generic.Feedback
{
    public class WarningBubbleDisplayer : GenericBubbleDisplayer
    {
        // ---------------------- Serializable ---------------------- //
        [SerializeField]
        private string bubbleMessageLocaKey;
        // ---------------------------------------------------------- //
        
        public void ShowWarning(string overrideMessage = null)
        {
            // overrideMessage also goes through Localizer.Get, so it is a key. Without the
            // override flag, null follow data is passed and the bubble keeps its current
            // placement.
            TPSingleton<PoolLinker>.Instance.GenericBubblePool.ShowBubble(
                overrideMessage == null ? Localizer.Get(bubbleMessageLocaKey) : Localizer.Get(overrideMessage),
                OverrideFollowDatas ? FollowDatas : null);
        }
    }
}
