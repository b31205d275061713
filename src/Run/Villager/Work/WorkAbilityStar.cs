/*
 * One star icon, partly filled by an amount from 0 to 1, with a separate sprite for the boosted
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using TPLib;

namespace Kingdom.Run.Villager.Work
{
    public class WorkAbilityStar : MonoBehaviour
    {
        [SerializeField]
        private Image image;

        [SerializeField]
        private Sprite normal;
        [SerializeField]
        private Sprite boosted;

        public void Refresh(float fillValue, bool isBoosted)
        {
            this.image.sprite = isBoosted ? this.boosted : this.normal;
            // Runs after the sprite swap, so the image takes the size of whichever sprite is now
            // shown.
            this.image.SetNativeSize();
            this.image.fillAmount = fillValue;
        }
    }
}
