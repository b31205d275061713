/*
 * Header of the villager popup that shows the current identity's name, age and sex, along with the
 * previous and next villager buttons. ChangeVillagerIdentity moves a birthday subscription to the
 * new identity so the age refreshes when the villager has a birthday. Start wires the buttons to
 * the popup's selection methods.
 */
using Kingdom.Application.Generic;
using Kingdom.Run.Villager.Identity;
using Kingdom.Run.Villager.Identity.Display;
using TMPro;
using UnityEngine;

namespace Kingdom.Run.Villager.VillagerPopup
{
    public class VillagerPopupIdentityBox : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI villagerName = default;
        [SerializeField] AgeDisplay villagerAge = default;
        [SerializeField] SexDisplay villagerSex = default;
        [SerializeField] VillagerPopupChangeVillagerButton previousButton = default;
        [SerializeField] VillagerPopupChangeVillagerButton nextButton = default;

        public Identity.Identity VillagerIdentity { get; private set; }

        public void ChangeVillagerIdentity(Identity.Identity newIdentity)
        {
            // Returning early on the same identity keeps the birthday handler from being added
            // twice.
            if (newIdentity == VillagerIdentity) { return; }

            if (VillagerIdentity != null)
            {
                VillagerIdentity.PhysicalIdentity.PhysicalAging.OnBirthday -= Refresh;
            }

            if (newIdentity != null)
            {
                newIdentity.PhysicalIdentity.PhysicalAging.OnBirthday += Refresh;
            }

            VillagerIdentity = newIdentity;
        }

        public void Refresh()
        {
            if (VillagerIdentity == null) { return; }

            // A null full name shows as empty text.
            villagerName.text = VillagerIdentity.FullName ?? "";
            villagerAge.ChangeVillagerIdentity(VillagerIdentity);
            villagerAge.Refresh();
            villagerSex.ChangeVillagerIdentity(VillagerIdentity);
            villagerSex.Refresh();

            // The buttons are refreshed as well, so they hide when there is no other villager to
            // cycle to.
            nextButton.Refresh();
            previousButton.Refresh();
        }

        void OnDestroy()
        {
            if (VillagerIdentity != null)
            {
                VillagerIdentity.PhysicalIdentity.PhysicalAging.OnBirthday -= Refresh;
            }
        }

        private void Start()
        {
            // The popup is reached through UILinker, so UILinker's popup must be available by
            // Start.
            nextButton.Button.onClick.AddListener(UILinker.Instance.VillagerPopup.SelectNextVillager);
            previousButton.Button.onClick.AddListener(UILinker.Instance.VillagerPopup.SelectPreviousVillager);
        }
    }
}
