/*
 * A cost button that switches the meeting target, either to neighbours or away from them,
 * depending on a serialized flag. The cost drops to zero when the flag targets neighbours or when
 * the linked villager still holds a free nope resource. The colour of the price text changes in
 * those same cases. ChangeVillager subscribes Refresh to the villager's nope resource and
 * paid-nope count, so the price display follows them. A click asks the meeting space to change
 * target, then either reports the spent amount or shows a warning.
 */
using System;
using Framework;
using Kingdom.Application.Generic.Feedback;
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using Kingdom.Run.Villager;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup.Meeting
{
    public class DatingPopupSwitchTargetButton : ButtonCostDisplay, IChangeResourceDisplay
    {
        #region public delegates and events
        /// <summary>
        /// Starts with an empty handler so the click can invoke it without a null check.
        /// </summary>
        public event Action<ResourceAmount[]> OnResourceChanged = a => { };
        #endregion

        #region public properties
        public Villager.Villager LinkedVillager { get; private set; }
        #endregion

        #region protected properties
        /// <summary>
        /// Wraps the amount in the chosen colour tag, for example a tag followed by 2 and then the
        /// closing tag.
        /// </summary>
        protected override string ResourceCostString =>
            $"{TextColorString}{ResourceCost.Amount}</color>";

        /// <summary>
        /// The base colour is used only for a paid switch. Targeting neighbours, or having a free
        /// nope, uses the free colour.
        /// </summary>
        protected override string TextColorString =>
            !willTargetNeighbours && !HasFreeNope ? base.TextColorString : $"<color=#{ColorUtility.ToHtmlStringRGBA(freeNopePayColor._Color)}>";

        /// <summary>
        /// True only when a villager is linked, the meeting space exists and the villager's nope
        /// resource is above zero.
        /// </summary>
        private bool HasFreeNope =>
            LinkedVillager != null && MeetingSpace.Exist() && LinkedVillager.ResourcesOwner.GetResourceById(MeetingSpace.Instance.RefNopeResource.Id).CurrentValue > 0;
        #endregion

        #region private attributes
        [SerializeField] private DataColor freeNopePayColor;
        [SerializeField] private bool willTargetNeighbours;
        [SerializeField] private WarningBubbleDisplayer warningBubbleDisplayer;
        #endregion

        #region public methods
        public void ChangeVillager(Villager.Villager newVillager)
        {
            // Returns early on the same villager so the handlers are not added twice.
            if (newVillager == LinkedVillager) return;
            if (LinkedVillager != null)
            {
                // Removal needs MeetingSpace to exist, because the nope resource id comes from it.
                LinkedVillager.ResourcesOwner.GetResourceById(MeetingSpace.Instance.RefNopeResource.Id).OnResourceChanged -= Refresh;
                LinkedVillager.DatingProfile.OnNopePaidCountChanged -= Refresh;
            }
            if (newVillager != null)
            {
                newVillager.ResourcesOwner.GetResourceById(MeetingSpace.Instance.RefNopeResource.Id).OnResourceChanged += Refresh;
                newVillager.DatingProfile.OnNopePaidCountChanged += Refresh;
            }
            LinkedVillager = newVillager;
        }

        public void OnSwitchTargetButtonClick()
        {
            // The cost is taken before the switch runs. Example: cost 2 with no free nope and not
            // targeting neighbours reports -2; a free nope reports nothing.
            var costAmount = willTargetNeighbours || HasFreeNope ? 0 : ResourceCost.Amount;
            // The two flags passed are always opposite: the switch targets neighbours, or it does
            // not.
            if (MeetingSpace.Instance.TryChangeTargetAndSearch(willTargetNeighbours, !willTargetNeighbours))
            {
                // No event is raised for a zero cost, so free switches leave resource displays
                // untouched.
                if (costAmount > 0)
                {
                    OnResourceChanged.Invoke(new[]
                    {
                        new ResourceAmount(ResourceCost.Resource, -costAmount)
                    });
                }
            }
            else
            {
                // The displayer is optional; with none assigned, a failed switch gives no
                // feedback.
                warningBubbleDisplayer?.ShowWarning();
            }
        }

        private void OnDestroy()
        {
            // Handlers are removed here only when this button targets neighbours and a villager
            // and a meeting space are still present.
            if (!willTargetNeighbours || LinkedVillager == null || !MeetingSpace.Exist()) return;
            LinkedVillager.ResourcesOwner.GetResourceById(MeetingSpace.Instance.RefNopeResource.Id).OnResourceChanged -= Refresh;
            LinkedVillager.DatingProfile.OnNopePaidCountChanged -= Refresh;
        }
        #endregion
    }
}
