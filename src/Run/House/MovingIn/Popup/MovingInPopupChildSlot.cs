/*
 * A child slot in the moving-in popup that marks whether the seated child already belongs to the
 * slot's family or is being added from the other family. SetFamily must be called before
 * ChangeVillagerSlot, because both the backgrounds and the border check read Family.
 */
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Family;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.House.MovingIn.Popup
{
    public class MovingInPopupChildSlot : HousePopup.HousePopupChildSlot
    {
        [SerializeField] private GameObject bgNormalChild = null;
        [SerializeField] private GameObject bgAddChild = null;
        [SerializeField] private GameObject addChildIcon = null;

        public Family.Family Family { get; private set; }

        /// <summary>
        /// The border needs the base condition and a sovereign in the couple; the out flag is
        /// discarded.
        /// </summary>
        protected override bool CanDisplaySlotBorder => base.CanDisplaySlotBorder && Couple.MarriedCoupleMerger.IsThereSovereign(Family.MarriedCouple.Owner, Family.MarriedCouple.Partner, out bool _);

        public void SetFamily(Family.Family family)
        {
            Family = family;
        }

        public override void ChangeVillagerSlot(Villager.Slot.VillagerSlot newSlot)
        {
            base.ChangeVillagerSlot(newSlot);

            if (VillagerSlot.Villager != null)
            {
                bgNormalChild.SetActive(VillagerSlot.Villager.Family == Family);
                bgAddChild.SetActive(!(VillagerSlot.Villager.Family == Family));
                addChildIcon.SetActive(!(VillagerSlot.Villager.Family == Family));

                // The border is only switched on here, never off.
                if (CanDisplaySlotBorder) SlotBorderImg.enabled = CanDisplaySlotBorder;
            }
        }
    }
}
