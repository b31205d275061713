/*
 * Groups the first popup page's boxes and forwards Hide, Show and Refresh to them.
 */
using Kingdom.Run.Tutorial;
using UnityEngine;

namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
    public class NeighbourhoodPopupPage1 : MonoBehaviour
    {
        [SerializeField] private NeighbourhoodPopupHousingBox housingBox;
        [SerializeField] private NeighbourhoodPopupRecruitmentCooldownBox cooldownBox;
        [SerializeField] private NeighbourhoodPopupRecruitmentSlotsBox recruitmentSlotsBox;
        [SerializeField] private NeighbourhoodPopupNeed needBox;

        public void Hide()
        {
            cooldownBox.Hide();
            recruitmentSlotsBox.Hide();
            needBox.Hide();
        }

        public void Show()
        {
            cooldownBox.Show();
            recruitmentSlotsBox.Show();
            needBox.Show();
        }

        /// <summary>
        /// The housing box is only refreshed here; this page never shows or hides it.
        /// </summary>
        public void Refresh()
        {
            cooldownBox.Refresh();
            housingBox.Refresh();
            recruitmentSlotsBox.Refresh();
            needBox.Refresh();
        }
    }
}
