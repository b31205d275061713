/*
 * First page of the castle popup. On Start it binds the popup slots for sovereign, partner,
 * regent, potential sovereign and heir to the castle's slots, then keeps them, the taxes panel and
 * the sovereign-only objects in step with castle and family events. A change of sovereign toggles
 * the potential-sovereign slot (shown only while the throne is empty), refreshes the page and
 * picks a filter layout. When the family changes, the page's Refresh subscriptions move from the
 * previous family to the new one. Crowning sets crowningAnimationIsPlaying, which stops Refresh
 * from toggling the sovereign-only objects until CrowningAnimationFinished clears it and asks the
 * castle to refresh the new sovereign.
 */
using Kingdom.Run.Family;
using Kingdom.Run.Misc;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.FilterBar;
using Kingdom.Run.Villager.Slot;
using TPLib;
using Kingdom.Application.Generic;
using Kingdom.Run.Town;
using UnityEngine;

namespace Kingdom.Run.Building.Castle.CastlePopup
{
    public class CastlePopupPage1 : MonoBehaviour
    {
        [SerializeField]
        CastlePopupSlot ownerCastleSlot;
        [SerializeField]
        CastlePopupSlot partnerCastleSlot;
        [SerializeField]
        CastlePopupSlot regentCastleSlot;
        [SerializeField]
        CastlePopupPotentialSovereignSlot potentialSovereignSlot;
        [SerializeField]
        CastlePopupHeirSlot heirSlot;
        [SerializeField]
        CastlePopupTaxesPanel taxesPanel;

        [SerializeField]
        CanvasGroup lockedBottomCanvasGroup;
        [SerializeField]
        FilterListLayout heirsFilterLayout;

        [SerializeField]
        GameObject[] goToShowIfSovereign;

        bool crowningAnimationIsPlaying;

        /// <summary>
        /// Comes down to: a sovereign is present, the popup is open, and either no regency is
        /// needed or a regent is present. With regency needed and the regent slot empty, the result
        /// is false.
        /// </summary>
        public bool CanApplyHeirFilterLayout
            => (ownerCastleSlot.VillagerSlot.Villager != null
            && CastlePopup.IsOpened
            && (!TPSingleton<TownManager>.Instance.BuildingOwner.Castle.IsNeedingRegency
                || (TPSingleton<TownManager>.Instance.BuildingOwner.Castle.IsNeedingRegency
                && regentCastleSlot.VillagerSlot.Villager != null)));

        public bool CrowningAnimationIsPlaying
            => crowningAnimationIsPlaying;

        public CastlePopup CastlePopup
            => !TPSingleton<UILinker>.Exist() ? null : TPSingleton<UILinker>.Instance.CastlePopup;

        public void ApplyHeirFilterLayout()
        {
            if (CastlePopup.IsOpened)
                heirsFilterLayout.ApplyLayout(false);
        }

        public void Hide()
        {
            ownerCastleSlot.Hide();
            partnerCastleSlot.Hide();
            regentCastleSlot.Hide();
            potentialSovereignSlot.Hide();
            heirSlot.Hide();
        }

        /// <summary>
        /// With a sovereign the locked overlay becomes invisible (alpha 0) and stops blocking
        /// input. Without one it shows at alpha 1 and blocks clicks on the bottom area.
        /// </summary>
        public void Refresh()
        {
            RefreshFamilyUI();
            taxesPanel.Refresh();

            bool sovereigned = TPSingleton<TownManager>.Instance.BuildingOwner.Castle.HasSovereign();
            lockedBottomCanvasGroup.alpha = sovereigned ? 0 : 1;
            lockedBottomCanvasGroup.blocksRaycasts = !sovereigned;

            // Skipped during the crowning animation, so the sovereign-only objects keep their
            // current state while it plays.
            if (!crowningAnimationIsPlaying)
                for (int i = 0; i < goToShowIfSovereign.Length; i++)
                    goToShowIfSovereign[i].SetActive(sovereigned);
        }

        public void Show()
        {
            ownerCastleSlot.Show();
            partnerCastleSlot.Show();
            regentCastleSlot.Show();
            potentialSovereignSlot.Show();
            heirSlot.Show();
        }

        /// <summary>
        /// The owner and regent slots get change handlers before their first Refresh. The
        /// potential-sovereign slot's visibility is set from the current owner. The castle events
        /// subscribed at the end keep the family handlers, family UI and crowning in step.
        /// </summary>
        void Start()
        {
            ownerCastleSlot.ChangeVillagerSlot(TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OwnerSlot as CastleOwnerSlot);
            ownerCastleSlot.OnVillagerChanged += CheckOnSovereignChanged;
            ownerCastleSlot.Refresh();

            partnerCastleSlot.ChangeVillagerSlot(TPSingleton<TownManager>.Instance.BuildingOwner.Castle.PartnerSlot as CastleConsortSlot);
            partnerCastleSlot.Refresh();

            regentCastleSlot.ChangeVillagerSlot(TPSingleton<TownManager>.Instance.BuildingOwner.Castle.RegentSlot as CastleRegentSlot);
            regentCastleSlot.OnVillagerChanged += CheckOnRegentChanged;
            regentCastleSlot.Refresh();

            potentialSovereignSlot.ChangeVillagerSlot(TPSingleton<TownManager>.Instance.BuildingOwner.Castle.PotentialSovereignSlot);
            potentialSovereignSlot.Refresh();
            CheckPotentialSovereignDisplay(TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OwnerSlot.Villager);

            heirSlot.ChangeVillagerSlot(TPSingleton<TownManager>.Instance.BuildingOwner.Castle.HeirSlot);
            heirSlot.Refresh();

            TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OnFamilyChanged += ChangeEventAndRefresh;
            TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OnSovereignBecameAnAdult += RefreshFamilyUI;
            TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OnSovereignCrowning += LaunchCrowingAnimation;
        }

        /// <summary>
        /// Remembered so ChangeFamilyEvent can detach Refresh from the old family.
        /// </summary>
        Family.Family previousFamily;

        void ChangeEventAndRefresh(Family.Family family)
        {
            ChangeFamilyEvent(family);
            Refresh();
        }

        /// <summary>
        /// Detaches all three handlers from the previous family before attaching them to the new
        /// one. A null family just clears the subscriptions.
        /// </summary>
        void ChangeFamilyEvent(Family.Family family)
        {
            if (previousFamily != null)
            {
                previousFamily.OnThisFamilyChanged -= Refresh;
                previousFamily.MarriedCouple.OnMaritalSituationChanged -= Refresh;
                previousFamily.OnChildrenChanged -= Refresh;
            }

            if (family != null)
            {
                family.OnThisFamilyChanged += Refresh;
                family.MarriedCouple.OnMaritalSituationChanged += Refresh;
                family.OnChildrenChanged += Refresh;
            }

            previousFamily = family;
        }

        /// <summary>
        /// Does nothing while the popup is closed. Otherwise it uses the heir layout when allowed
        /// and falls back to the popup's own filter layout.
        /// </summary>
        void CheckCanApplyHeirFilterLayout()
        {
            if (!CastlePopup.IsOpened)
                return;

            if (CanApplyHeirFilterLayout)
                ApplyHeirFilterLayout();
            else
                CastlePopup.FilterListLayout.ApplyLayout(false);
        }

        void CheckOnRegentChanged(Villager.Villager newRegent)
        {
            CheckCanApplyHeirFilterLayout();
        }

        void CheckOnSovereignChanged(Villager.Villager newSovereign)
        {
            CheckPotentialSovereignDisplay(newSovereign);
            Refresh();
            CheckCanApplyHeirFilterLayout();
        }

        /// <summary>
        /// The candidate slot is visible only while there is no sovereign.
        /// </summary>
        void CheckPotentialSovereignDisplay(Villager.Villager sovereign)
        {
            if (sovereign == null)
                potentialSovereignSlot.gameObject.SetActive(true);
            else
                potentialSovereignSlot.gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            if (ownerCastleSlot != null)
                ownerCastleSlot.OnVillagerChanged -= CheckOnSovereignChanged;
            if (regentCastleSlot != null)
                regentCastleSlot.OnVillagerChanged -= CheckOnRegentChanged;

            if (TPSingleton<TownManager>.Exist())
                TPSingleton<TownManager>.Instance.BuildingOwner.Castle.OnSovereignCrowning -= LaunchCrowingAnimation;
        }

        /// <summary>
        /// Partner and regent are mutually exclusive: needing regency shows the regent slot and
        /// hides the partner slot.
        /// </summary>
        void RefreshFamilyUI()
        {
            partnerCastleSlot.Display(!TPSingleton<TownManager>.Instance.BuildingOwner.Castle.IsNeedingRegency);
            regentCastleSlot.Display(TPSingleton<TownManager>.Instance.BuildingOwner.Castle.IsNeedingRegency);

            partnerCastleSlot.Refresh();
            regentCastleSlot.Refresh();
            heirSlot.Refresh();
        }

        /// <summary>
        /// Ignored when the popup is closed. The flag is set before Refresh so that Refresh leaves
        /// the sovereign-only objects alone. The owner slot is cast to CastlePopupOwnerSlot, so the
        /// serialized owner slot must be of that type.
        /// </summary>
        void LaunchCrowingAnimation()
        {
            if (!CastlePopup.IsOpened)
                return;

            crowningAnimationIsPlaying = true;
            Refresh();

            TPSingleton<UILinker>.Instance.CastlePopup.DisplayLayout(true);

            (ownerCastleSlot as CastlePopupOwnerSlot).LaunchCrowingAnimation();
        }

        /// <summary>
        /// Undoes LaunchCrowingAnimation in reverse: clears the flag, restores the layout, hides
        /// the animation, then lets the castle refresh the new sovereign.
        /// </summary>
        public void CrowningAnimationFinished()
        {
            crowningAnimationIsPlaying = false;
            TPSingleton<UILinker>.Instance.CastlePopup.DisplayLayout(false);

            (ownerCastleSlot as CastlePopupOwnerSlot).CrowingAnimationFinished();
            TPSingleton<TownManager>.Instance.BuildingOwner.Castle.RefreshNewSovereign(true);
        }
    }
}
