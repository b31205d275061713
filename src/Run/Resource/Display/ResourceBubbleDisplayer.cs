/*
 * Listens for resource changes on an IChangeResourceDisplay, which is either assigned in the
 * inspector or found among the parents at Start. It answers each change by showing the changed
 * amounts in a bubble taken from the shared pool. The handler added in Start is removed in
 * OnDestroy.
 */
using UnityEngine;

using Kingdom.Application.Generic.Feedback;
using Kingdom.Application.Generic.Pool;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;

namespace Kingdom.Run.Resource.Display
{
    public class ResourceBubbleDisplayer : GenericBubbleDisplayer
    {
        #region Bubble
        [SerializeField]
        private IChangeResourceDisplay payableDisplay;
        #endregion

        #region Unity methods
        private void OnDestroy()
        {
            if(payableDisplay != null)
            {
                payableDisplay.OnResourceChanged -= ShowCost;
            }
        }
        #endregion

        #region Show cost
        protected virtual void ShowCost(ResourceAmount[] costs)
        {
            // The bubble gets this displayer's follow data only when OverrideFollowDatas is set;
            // otherwise it receives null.
            PoolLinker.Instance.ResourceBubblePool.ShowBubble(costs, OverrideFollowDatas ? this.FollowDatas : null);
        }
        #endregion

        #region Unity methods
        private void Start()
        {
            if(payableDisplay == null)
            {
                payableDisplay = GetComponentInParent<IChangeResourceDisplay>();
            }

            if(payableDisplay != null)
            {
                payableDisplay.OnResourceChanged += ShowCost;
            }
        }
        #endregion
    }
}
