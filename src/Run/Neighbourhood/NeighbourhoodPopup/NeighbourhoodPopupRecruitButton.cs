/*
 * Cost button that recruits the candidate in its linked recruitment slot. The slot is assigned
 * through ChangeRecruitmentSlot; a click pays the cost only when it is payable and a slot is
 * linked, then recruits and raises OnResourceChanged with the amount paid as a negative change.
 * Refresh tints the label according to whether the base left the button interactable, and it runs
 * again whenever the town's villager list changes.
 */
using System;
using Kingdom.Run.Neighbourhood.Neighbour;
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Resource.Display.ResourceDisplays.Interfaces;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using TMPro;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
    public class NeighbourhoodPopupRecruitButton : ButtonCostDisplay, IChangeResourceDisplay
    {
        public RecruitmentSlot LinkedRecruitmentSlot { get; private set; }
        /// <summary>
        /// The empty default handler lets OnRecruitButtonClick raise the event without a null
        /// check.
        /// </summary>
        public event Action<ResourceAmount[]> OnResourceChanged = delegate {};
        #region Exposed variables

        [SerializeField] private DataColor buttonEnabledTextColor;
        [SerializeField] private DataColor buttonDisabledTextColor;
        [SerializeField] private TextMeshProUGUI recruitButtonText;

        #endregion

        #region Public methods
        public void ChangeRecruitmentSlot(RecruitmentSlot newRecruitmentSlot)
        {
            if (newRecruitmentSlot == LinkedRecruitmentSlot)
                return;
            LinkedRecruitmentSlot = newRecruitmentSlot;
        }

        public void OnRecruitButtonClick()
        {
            if (ResourceCost.IsPayable() && LinkedRecruitmentSlot != null)
            {
                // The amount is read before Pay and Recruit run, so the event reports the cost in
                // force when paying; a cost of 5 is reported as -5.
                int paidAmount = ResourceCost.Amount;
                ResourceCost.Pay();
                LinkedRecruitmentSlot.Recruit();
                OnResourceChanged((new[]
                {
                    new ResourceAmount(ResourceCost.Resource, -paidAmount)
                }));
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            // CanRefresh comes from the base class; when it is false the label colour is left as
            // it was.
            if (!CanRefresh)
                return;
            recruitButtonText.color = CostButton.interactable ? buttonEnabledTextColor._Color : buttonDisabledTextColor._Color;
        }
        #endregion

        #region Private methods
        protected override void Start()
        {
            base.Start();
            TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerListChanged += Refresh;
        }

        protected void OnDestroy()
        {
            // Guarded by Exist so this object can be destroyed after the town manager is already
            // gone.
            if (TPSingleton<TownManager>.Exist())
            {
                TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerListChanged -= Refresh;
            }
        }
        #endregion
    }
}
