/*
 * Cost button that rerolls the candidate in its linked recruitment slot while that slot still has
 * rerolls. It is interactable only when the base allows it and the slot has rerolls, and it counts
 * as empty with no slot linked. Changing the slot moves the reroll subscription so the button
 * redraws when its current slot is rerolled. Refresh updates the reroll count, lock and reroll
 * icons, background sprite, hourglass and price visibility, and it also runs on villager list
 * changes, proposal timer ends and availability changes.
 */
using System;
using DG.Tweening;
using Kingdom.Run.Neighbourhood.Neighbour;
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using Kingdom.Run.Timing;
using Kingdom.Run.Town;
using TMPro;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
    public class NeighbourhoodPopupRerollButton : ButtonCostDisplay, IChangeResourceDisplay
    {
        #region Exposed variables
        [SerializeField] private DataColor buttonEnabledTextColor;
        [SerializeField] private DataColor buttonDisabledTextColor;

        [SerializeField] private Sprite rerollEnabledButtonSprite;
        [SerializeField] private Sprite rerollUsedButtonSprite;
        [SerializeField] private Sprite notEnoughResourceButtonSprite;
        [SerializeField] private Image lockImg;
        [SerializeField] private Image rerollImg;
        [SerializeField] private Image buttonBackgroundImg;
        [SerializeField] private TextMeshProUGUI rerollNbText;
        [SerializeField] private CanvasGroup rerollNbCanvasGroup;
        [SerializeField] private Animator hourglassAnimator;
        [SerializeField] private CanvasGroup priceCanvasGroup;
        #endregion

        /// <summary>
        /// Has no default handler, so it is raised with a null-conditional.
        /// </summary>
        public event Action<ResourceAmount[]> OnResourceChanged;

        protected override bool IsNullOrEmpty()
        {
            // A button with no linked slot is treated as empty, like one with no cost.
            return base.IsNullOrEmpty() || LinkedRecruitmentSlot == null;
        }

        public RecruitmentSlot LinkedRecruitmentSlot { get; private set; }

        /// <summary>
        /// With no slot, the null-coalescing false makes the button non-interactable.
        /// </summary>
        protected override bool IsInteractable => base.IsInteractable && (LinkedRecruitmentSlot?.HasReroll ?? false);

        public void ChangeRecruitmentSlot(RecruitmentSlot newRecruitmentSlot)
        {
            if (newRecruitmentSlot == LinkedRecruitmentSlot)
                return;
            // The old slot is unsubscribed first so its rerolls no longer redraw this button.
            if (LinkedRecruitmentSlot != null)
            {
                LinkedRecruitmentSlot.OnNeighbourRerolled -= Refresh;
            }
            LinkedRecruitmentSlot = newRecruitmentSlot;
            if (LinkedRecruitmentSlot != null)
            {
                LinkedRecruitmentSlot.OnNeighbourRerolled += Refresh;
            }
        }

        public void OnRerollButtonClick()
        {
            // HasReroll is checked again at click time, so no payment is taken once the rerolls
            // are used up.
            if (ResourceCost.IsPayable() && LinkedRecruitmentSlot != null && LinkedRecruitmentSlot.HasReroll)
            {
                ResourceCost.Pay();
                LinkedRecruitmentSlot.Reroll();
                // Reports the cost as a negative change: a cost of 3 is sent as -3.
                OnResourceChanged?.Invoke(new[]
                {
                    new ResourceAmount(ResourceCost.Resource, -ResourceCost.Amount)
                });
            }
        }

        public override void Refresh()
        {
            // An empty button still updates its interactable state so it is disabled, but skips
            // the base refresh and RefreshState, which needs a linked slot.
            if(IsNullOrEmpty())
            {
                RefreshInteractable();
                return;
            }
            base.Refresh();
            if (!CanRefresh)
                return;
            RefreshInteractable();
            RefreshState();
        }

        protected void RefreshState()
        {
            // The "00" format pads to two digits: 3 rerolls shows "x03" and 12 shows "x12".
            rerollNbText.text = $"x{LinkedRecruitmentSlot.RerollAvailableCount:00}";
            lockImg.enabled = !LinkedRecruitmentSlot.HasReroll;
            rerollImg.enabled = LinkedRecruitmentSlot.HasReroll;
            // A disabled button shows the used sprite when no rerolls remain, otherwise the
            // not-enough-resource sprite.
            if (!CostButton.interactable)
            {
                buttonBackgroundImg.sprite = !LinkedRecruitmentSlot.HasReroll ? rerollUsedButtonSprite : notEnoughResourceButtonSprite;
            }
            else if (buttonBackgroundImg.sprite == rerollUsedButtonSprite || buttonBackgroundImg.sprite == notEnoughResourceButtonSprite)
            {
                buttonBackgroundImg.sprite = rerollEnabledButtonSprite;
            }
            // The hourglass is optional and animates only once the rerolls are used up.
            if (hourglassAnimator != null)
            {
                hourglassAnimator.enabled = !LinkedRecruitmentSlot.HasReroll;
            }
            // Price and reroll count are hidden together once no rerolls remain.
            priceCanvasGroup.alpha = !LinkedRecruitmentSlot.HasReroll ? 0f : 1f;
            rerollNbCanvasGroup.alpha = !LinkedRecruitmentSlot.HasReroll ? 0f : 1f;
        }

        protected override void Start()
        {
            base.Start();
            TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerListChanged += Refresh;
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.OnNewProposalTimerEnded += Refresh;
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.OnRecruitmentAvailableChanged += Refresh;
        }

        protected void OnDestroy()
        {
            // Each unsubscription is guarded by Exist so this object can be destroyed after either
            // manager is already gone.
            if (TPSingleton<TownManager>.Exist())
            {
                TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerListChanged -= Refresh;
            }
            if (TPSingleton<NeighbourhoodManager>.Exist())
            {
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.OnNewProposalTimerEnded -= Refresh;
                TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.OnRecruitmentAvailableChanged -= Refresh;
            }
        }
    }
}
