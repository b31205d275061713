/*
 * Couple panel of the house popup for one liveable. It follows the liveable's family, passes that
 * family's married couple to the affection, affinity, production, historic and break-cost
 * displays, and redraws them on family and marital changes. The three button handlers share one
 * pattern: they do nothing unless the family's couple is married and the cost from the dating
 * settings is payable. They then act on the couple and pay the cost afterwards.
 */
using Kingdom.Run.Couple.Affection;
using Kingdom.Run.Couple.DatingPopup;
using Kingdom.Run.Couple.Display;
using Kingdom.Run.Family;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.FilterBar.VillagerGroups;
using Sirenix.OdinInspector;
using TPLib.Localization.Fonts;
using UnityEngine;

namespace Kingdom.Run.House.HousePopup
{
    public class HousePopupRelationPanel : SerializedMonoBehaviour
    {
        public ILiveable Liveable { get; private set; }

        public void ChangeLiveable(ILiveable newLiveable)
        {
            if(newLiveable == this.Liveable)
            {
                return;
            }

            if(this.Liveable != null)
            {
                this.Liveable.OnFamilyChanged -= this.ChangeEventAndRefresh;
            }
            if(newLiveable != null)
            {
                newLiveable.OnFamilyChanged += this.ChangeEventAndRefresh;
            }

            // The family wiring is switched here, but the panel is only redrawn by a later Refresh
            // or by the family events.
            this.ChangeFamilyEvent(newLiveable != null ? newLiveable.Family : null);

            this.Liveable = newLiveable;
        }

        public void OnBoostAffectionClick()
        {
            if(this.Liveable?.Family == null || !this.Liveable.Family.MarriedCouple.IsMarried())
            {
                return;
            }

            // An unpayable cost makes the click do nothing.
            if(!TownManager.Instance.DatingOwner.CoupleHistorySettings.BoostAffectionCost.IsPayable())
            {
                return;
            }

            TownManager.Instance.DatingOwner.CoupleHistorySettings.BoostAffectionCoupleEvent.TriggerEvent(this.Liveable.Family.MarriedCouple);
            TownManager.Instance.DatingOwner.CoupleHistorySettings.BoostAffectionCost.Pay();
        }
        public void OnBreakUpCoupleClick()
        {
            if (this.Liveable?.Family == null || !this.Liveable.Family.MarriedCouple.IsMarried())
            {
                return;
            }

            if (!TownManager.Instance.DatingOwner.CoupleHistorySettings.BreakUpCost.IsPayable())
            {
                return;
            }

            // The list starts null and is handed by ref to GetAffectedVillagers, which reads the
            // family before BreakUp changes the couple. That is why it is checked for null and
            // empty before anyone is notified.
            System.Collections.Generic.List<Villager.Villager> affectedVillagers = null;
            VillagerGroups.GetAffectedVillagers(ref affectedVillagers, this.Liveable.Family);
            this.Liveable.Family.MarriedCouple.BreakUp(Couple.MarriedCouple.EBreakUpSource.Player);
            if (affectedVillagers != null && affectedVillagers.Count > 0)
            {
                // Villager groups are notified only when at least one villager was affected.
                VillagerGroups.OnFamiliesSituationChanged?.Invoke(affectedVillagers);
            }

            TownManager.Instance.DatingOwner.CoupleHistorySettings.BreakUpCost.Pay();
        }
        public void OnTriggerCoupleEventClick()
        {
            if (this.Liveable?.Family == null || !this.Liveable.Family.MarriedCouple.IsMarried())
            {
                return;
            }

            if (!TownManager.Instance.DatingOwner.CoupleHistorySettings.TriggerEventCost.IsPayable())
            {
                return;
            }

            this.Liveable.Family.MarriedCouple.TriggerCoupleDate();
            TownManager.Instance.DatingOwner.CoupleHistorySettings.TriggerEventCost.Pay();
        }
        public void Open()
        {
            this.simpleFontLocalizedParent?.RefreshChildren();
        }
        public void Refresh()
        {
            // The couple canvas is enabled only for a married couple. The other displays refresh
            // in every case, including when there is no family.
            this.coupleCanvas.enabled = this.Liveable?.Family?.MarriedCouple != null && this.Liveable.Family.MarriedCouple.IsMarried();
            this.affectionDisplay.Refresh();
            this.RefreshAffinity();
            this.coupleProductionDisplay.Refresh();
            this.coupleHistoricDisplay.Refresh();
        }

        private void ChangeEventAndRefresh(Family.Family family)
        {
            this.ChangeFamilyEvent(family);
            this.Refresh();
        }
        /// <summary>
        /// Unlike the family page, this panel listens to the couple history, so only affinity is
        /// redrawn when a couple event fires.
        /// </summary>
        private void ChangeFamilyEvent(Family.Family family)
        {
            if(this.previousFamily != null)
            {
                previousFamily.OnThisFamilyChanged -= this.Refresh;
                previousFamily.MarriedCouple.OnMaritalSituationChanged -= this.Refresh;
                previousFamily.MarriedCouple.CoupleHistory.OnEventTriggered -= this.RefreshAffinity;
            }

            if(family != null)
            {
                family.OnThisFamilyChanged += this.Refresh;
                family.MarriedCouple.OnMaritalSituationChanged += this.Refresh;
                family.MarriedCouple.CoupleHistory.OnEventTriggered += this.RefreshAffinity;
            }

            // previousFamily is updated before the displays are re-pointed, so each display
            // receives the new family's couple, or null when there is no family.
            this.previousFamily = family;


            this.affectionDisplay.ChangeCouple(this.previousFamily?.MarriedCouple);
            this.affinityDisplay.ChangeCouple(this.previousFamily?.MarriedCouple);
            this.coupleProductionDisplay.ChangeCouple(this.previousFamily?.MarriedCouple);
            this.coupleHistoricDisplay.ChangeCouple(this.previousFamily?.MarriedCouple);
            this.breakCostDisplay.ChangeCouple(this.previousFamily?.MarriedCouple);
            // The boost button shows the shared boost cost only while a family is linked, and gets
            // null otherwise.
            this.boostAffectionCostDisplay.ChangeCost(this.previousFamily != null ? TownManager.Instance.DatingOwner.CoupleHistorySettings.BoostAffectionCost : null);
        }
        private void RefreshAffinity()
        {
            this.affinityDisplay.Refresh();
        }

        [SerializeField]
        private Canvas coupleCanvas;
        [SerializeField]
        private AffectionDisplay affectionDisplay;
        [SerializeField]
        private CoupleAffinityDisplay affinityDisplay;
        [SerializeField]
        private CoupleProductionDisplay coupleProductionDisplay;
        [SerializeField]
        private CoupleHistoricDisplay coupleHistoricDisplay;
        [SerializeField]
        private ButtonCostDisplay boostAffectionCostDisplay;
        [SerializeField]
        private HousePopupBreakButton breakCostDisplay;
        [SerializeField]
        private SimpleFontLocalizedParent simpleFontLocalizedParent;

        /// <summary>
        /// The family these handlers are attached to, kept so they are removed from that same
        /// family.
        /// </summary>
        private Family.Family previousFamily;
    }
}
