/*
 * Shows the resources a couple yields from its affection, one slot per display, and refreshes
 * whenever that couple's affection changes.
 */
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Couple.Display
{
    public class CoupleProductionDisplay : SerializedMonoBehaviour
    {
        [SerializeField]
        private ResourceAmountWithIconDisplay[] resourceAmountDisplays;

        [SerializeField]
        private Canvas[] resourcesCanvases;

        public Couple Couple { get; private set; }

        public void ChangeCouple(Couple newCouple)
        {
            // Returning early here prevents a second subscription to the same couple.
            if (newCouple == Couple)
            {
                return;
            }

            if (Couple != null)
            {
                Couple.CoupleAffection.OnAffectionChanged -= Refresh;
            }

            if (newCouple != null)
            {
                newCouple.CoupleAffection.OnAffectionChanged += Refresh;
            }

            Couple = newCouple;
        }

        public void Refresh()
        {
            // With no couple, amounts is null, so every slot is cleared and its canvas disabled.
            ResourceAmount[] amounts = Couple != null ? Couple.CoupleAffection.GetResourcesAmountsFromAffection() : null;

            for (int i = 0; i < resourceAmountDisplays.Length; i++)
            {
                // With three displays and two amounts, the third slot gets null and its canvas is
                // turned off.
                bool hasDisplay = amounts != null && amounts.Length > i;

                // Each array is bounds-checked on its own. The loop runs over the displays, so
                // canvases beyond that count are never touched.
                if (resourceAmountDisplays != null && resourceAmountDisplays.Length > i)
                {
                    resourceAmountDisplays[i].ChangeAmount(hasDisplay ? amounts[i] : null);
                    resourceAmountDisplays[i].Refresh();
                }

                if (resourcesCanvases != null && resourcesCanvases.Length > i)
                {
                    resourcesCanvases[i].enabled = hasDisplay;
                }
            }
        }
    }
}
