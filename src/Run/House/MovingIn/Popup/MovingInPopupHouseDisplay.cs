/*
 * Shows one family's home in the moving-in popup, through a MergerHouse that previews another
 * family moving into it. ChangeFamily moves the OnLockedChanged subscriptions from the old home's
 * child slots to the new one's. It creates the MergerHouse once from a model asset, marks it as a
 * castle when the home is a Castle, and hands it the family. Refresh copies the merged owner,
 * child slots and orphans into the serialized widgets. The move-in button clears the two owners'
 * dating state, merges the families and closes the popup. The display is active only while the
 * family has a home.
 */
using System.Collections.Generic;
using System.Linq;
using Kingdom.Application.Generic;
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Family;
using Kingdom.Run.Couple;
using Kingdom.Run.Misc;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using Kingdom.Run.Villager.Identity.Portrait;
using TMPro;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.House.MovingIn.Popup
{
    public class MovingInPopupHouseDisplay : MonoBehaviour
    {
        [SerializeField] private MovingInPopupChildSlot[] childSlots;
        [SerializeField] private MovingInOrphanBox[] orphanBoxes;
        [SerializeField] private GameObject[] houseDecoration;
        [SerializeField] private GameObject[] castleDecoration;
        [SerializeField] private MergerHouse mergerHouseModel;
        [SerializeField] private VillagerPortraitPanel villagerPortraitPanel;

        [SerializeField] private TextMeshProUGUI firstNameLabel;
        [SerializeField] private TextMeshProUGUI lastNameLabel;

        public MergerHouse MergerHouse { get; set; }
        public Family.Family Family { get; private set; }
        public Family.Family MergeableFamily { get; private set; }

        public void ChangeFamily(Family.Family newFamily)
        {
            if (Family == newFamily)
            {
                // For the same family, only the active state is synced and subscriptions are left
                // alone.
                gameObject.SetActive(Family?.Liveable != null);
                return;
            }

            if (Family != null && Family.Liveable != null)
            {
                foreach (ILiveableSlot slot in Family.Liveable.ChildSlots)
                {
                    slot.OnLockedChanged -= Refresh;
                }
            }

            // The MergerHouse persists across families, so its slot handlers are removed here
            // before being added again below, keeping one handler per slot.
            if (MergerHouse != null)
            {
                foreach (ILiveableSlot slot in MergerHouse.ChildSlots)
                {
                    slot.OnLockedChanged -= Refresh;
                }
            }

            Family = newFamily;

            if (Family != null && Family.Liveable != null)
            {
                foreach (ILiveableSlot slot in Family.Liveable.ChildSlots)
                {
                    slot.OnLockedChanged += Refresh;
                }

                if (MergerHouse == null)
                {
                    // Built once from the model and then reused for every later family.
                    MergerHouse = ScriptableObject.CreateInstance<MergerHouse>();
                    MergerHouse.Copy(mergerHouseModel);
                    MergerHouse.Init();
                }

                MergerHouse.IsCastle = Family.Liveable is Building.Castle.Castle;

                foreach (ILiveableSlot slot in MergerHouse.ChildSlots)
                {
                    slot.OnLockedChanged += Refresh;
                }

                // Runs after the slot subscriptions are in place.
                MergerHouse.ChangeFamily(Family);
            }

            gameObject.SetActive(Family?.Liveable != null);
        }

        public void ChangeMergeableFamily(Family.Family newMergeableFamily)
        {
            MergeableFamily = newMergeableFamily;
            MergerHouse?.ChangeFamilyToMerge(MergeableFamily);
        }

        public void Refresh()
        {
            // Without an owner slot, for example before any family has a home, nothing is drawn.
            if (OwnerSlot == null)
            {
                return;
            }

            villagerPortraitPanel?.ChangeVillager(OwnerSlot.Villager);
            villagerPortraitPanel?.Refresh();

            firstNameLabel.text = OwnerSlot.Villager.Identity.FirstName;
            lastNameLabel.text = OwnerSlot.Villager.Identity.LastName;

            
            // Widgets are matched by index to MergerHouse.ChildSlots, which must hold at least as
            // many entries. The cast gives null for a slot that is not a VillagerSlot.
            for (int i = 0; i < childSlots.Length; i++)
            {
                childSlots[i].SetFamily(Family);

                childSlots[i].ChangeVillagerSlot(ChildSlots[i] as VillagerSlot);
                childSlots[i].Refresh();
                // Slots are filled but hidden while the popup is closed.
                if (!TPSingleton<UILinker>.Instance.MovingInPopup.IsOpened)
                {
                    childSlots[i].Hide();
                }
            }

            for (int i = 0; i < orphanBoxes.Length; i++)
            {
                // With 2 orphans and 3 boxes, box index 2 gets null.
                orphanBoxes[i].ChangeVillager(Orphans != null && i < Orphans.Count ? Orphans[i] : null);
                orphanBoxes[i].Refresh();
            }

            // Exactly one of the two decoration sets is shown, chosen by the castle flag.
            houseDecoration.ToList().ForEach(x => x.SetActive(!MergerHouse.IsCastle));
            castleDecoration.ToList().ForEach(x => x.SetActive(MergerHouse.IsCastle));
        }

        public ILiveableSlot OwnerSlot => MergerHouse?.OwnerSlot;
        public ILiveableSlot[] ChildSlots => MergerHouse?.ChildSlots;
        public List<Villager.Villager> Orphans => MergerHouse?.Orphans;

        public void OnMoveInButtonClicked()
        {
            // Both Family and MergeableFamily must be set, since both owners are read.
            MarriedCouple.ClearDatingState(Family.MarriedCouple.Owner, MergeableFamily.MarriedCouple.Owner);

            if (MergerHouse != null)
            {
                MergerHouse.MergeFamilies();
            }

            TPSingleton<UILinker>.Instance.MovingInPopup.Close();
        }
    }
}
