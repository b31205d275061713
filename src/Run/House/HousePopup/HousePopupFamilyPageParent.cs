/*
 * Chooses which of two family pages serves a liveable: a House goes to the house page and anything
 * else goes to the castle page. Only the chosen page is linked, while the other is left cleared.
 * Show and Hide reach both pages, and Refresh redraws the current page and enables only its
 * canvas.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.House.HousePopup
{
    public class HousePopupFamilyPageParent : SerializedMonoBehaviour
    {
        public HousePopupFamilyPage CurrentFamilyPage { get; protected set; }
        public ILiveable LinkedLiveable { get; private set; }

        /// <summary>
        /// The old page is cleared before the new one is linked, even when both are the same page,
        /// so that page subscribes again from scratch.
        /// </summary>
        public void ChangeLiveable(ILiveable newLiveable)
        {
            if(newLiveable == this.LinkedLiveable)
            {
                return;
            }

            // Reset the current family page as a new one will be opened.
            this.CurrentFamilyPage?.ChangeLiveable(null);

            // Switch page between house and castle.
            if(newLiveable != null)
            {
                this.CurrentFamilyPage = (newLiveable is House) ? this.houseFamilyPage : this.castleFamilyPage;
            }
            else
            {
                this.CurrentFamilyPage = null;
            }

            // Change liveable happens after to avoid spreading the feedback of changing liveable from nothing.
            this.CurrentFamilyPage?.ChangeLiveable(newLiveable);

            this.LinkedLiveable = newLiveable;
        }
        public void Hide()
        {
            this.houseFamilyPage.Hide();
            // The castle page and its canvas are optional and are skipped when unset.
            this.castleFamilyPage?.Hide();
        }
        public void Show()
        {
            this.houseFamilyPage.Show();
            this.castleFamilyPage?.Show();
        }
        public void Refresh()
        {
            this.CurrentFamilyPage?.Refresh();

            // Any liveable that is not a House, and also null, enables the castle canvas instead
            // of the house one.
            bool displayHouse = this.LinkedLiveable is House;
            this.houseFamilyPageCanvas.enabled = displayHouse;

            if(this.castleFamilyPageCanvas != null)
            {
                this.castleFamilyPageCanvas.enabled = !displayHouse;
            }
        }

        [SerializeField]
        private HousePopupFamilyPage houseFamilyPage;
        [SerializeField]
        private HousePopupFamilyPage castleFamilyPage;

        [SerializeField]
        private Canvas houseFamilyPageCanvas;
        [SerializeField]
        private Canvas castleFamilyPageCanvas;
    }
}
