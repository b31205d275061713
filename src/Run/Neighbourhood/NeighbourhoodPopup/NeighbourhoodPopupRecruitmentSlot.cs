/*
 * Displays one recruitment candidate in a villager slot that refuses dropped villagers. After the
 * base refresh, when the slot holds a villager, Refresh feeds its identity, class, stats and best
 * works to the sub-displays, links the recruit and reroll buttons to this slot and gives them
 * their costs from the recruitment settings.
 */
using Kingdom.Run.Neighbourhood.Neighbour;
using Kingdom.Run.Stat.Display;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Class.Display;
using Kingdom.Run.Villager.Identity.Display;
using Kingdom.Run.Villager.Slot;
using Kingdom.Run.Villager.Work;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
    public class NeighbourhoodPopupRecruitmentSlot : VillagerSlotDisplay
    {
        /// <summary>
        /// The as-cast yields null when the bound slot is not a RecruitmentSlot.
        /// </summary>
        public RecruitmentSlot RecruitmentSlot => VillagerSlot as RecruitmentSlot;

        #region Exposed variables
        [SerializeField] private AgeDisplay ageDisplay;
        [SerializeField] private StatDisplay healthDisplay;
        [SerializeField] private ClassDisplay classDisplay;
        [SerializeField] private BestWorksDisplay bestWorksDisplay;
        [SerializeField] private NeighbourhoodPopupRecruitButton recruitButton;
        [SerializeField] private NeighbourhoodPopupRerollButton rerollButton;
        #endregion
        /// <summary>
        /// Recruitment candidates cannot be filled by drag and drop, so both drop checks refuse.
        /// </summary>
        public override bool CanDrop(Villager.Villager droppedVillager)
        {
            return false;
        }

        public override bool DropVillager(Villager.Villager droppedVillager)
        {
            return false;
        }

        public override void Refresh()
        {
            base.Refresh();
            // With an empty slot nothing below runs, and the sub-displays and buttons keep what
            // they last showed.
            if (VillagerSlot.Villager != null)
            {
                ageDisplay.ChangeVillagerIdentity(VillagerSlot.Villager.Identity);
                ageDisplay.Refresh();

                classDisplay.ChangeClass(VillagerSlot.Villager.ClassesOwner.CurrentClass);
                classDisplay.Refresh();

                healthDisplay.ChangeLinkedStat(VillagerSlot.Villager.StatsOwner);
                healthDisplay.Refresh();
                
                // The slot is linked before the cost is set and the button refreshed, so that
                // refresh evaluates against this candidate.
                recruitButton.ChangeRecruitmentSlot(RecruitmentSlot);
                recruitButton.ChangeCost(TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.RecruitmentSettings.RecruitCost);
                recruitButton.Refresh();
                
                // The reroll button counts as empty until a slot is linked, so this must come
                // before its Refresh.
                rerollButton.ChangeRecruitmentSlot(RecruitmentSlot);
                rerollButton.ChangeCost(TPSingleton<NeighbourhoodManager>.Instance.NeighbourRecruitment.RecruitmentSettings.RerollCost);
                rerollButton.Refresh();

                bestWorksDisplay.ChangeVillager(VillagerSlot.Villager);
                bestWorksDisplay.Refresh();
            }
        }
    }
}
