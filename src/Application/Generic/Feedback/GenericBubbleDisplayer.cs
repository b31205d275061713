/*
 * Base for bubble-showing components; holds follow data from the inspector, which subclasses pass
 * on only when overrideFollowDatas is set.
 */
using Sirenix.OdinInspector;
using static TPLib.UI.FollowElement;
using UnityEngine;

namespace Kingdom.Application.Generic.Feedback
{
    public abstract class GenericBubbleDisplayer : SerializedMonoBehaviour
    {
        [SerializeField]
        private bool overrideFollowDatas;
        [SerializeField]
        private FollowDatas followDatas;

        protected FollowDatas FollowDatas => followDatas;
        protected bool OverrideFollowDatas => overrideFollowDatas;
    }
}
