/*
 * Fills a pooled bubble with one row per serialized TraitPopulationQuantityDisplay slot, each
 * showing a trait and its quantity.
 */
using Kingdom.Application.Generic.Feedback;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager.Trait.Display
{
    public class TraitBubbleFeedback : BubbleFeedback
    {
        [SerializeField]
        private TraitPopulationQuantityDisplay[] traitPopulationQuantityDisplays;

        public void SetContent(Kingdom.Run.Villager.Trait.Trait[] traits, int[] quantities)
        {
            // The slot count drives the loop, not the trait count. With 3 slots and 2 traits,
            // slots 0 and 1 are filled and slot 2 is hidden, and traits beyond the slot count are
            // never shown. quantities must be at least as long as the used part of traits.
            for (int i = 0; i < traitPopulationQuantityDisplays.Length; i++)
            {
                bool hasValue = i < traits.Length;
                traitPopulationQuantityDisplays[i].gameObject.SetActive(hasValue);

                if (hasValue)
                {
                    traitPopulationQuantityDisplays[i].ChangeTrait(traits[i]);
                    traitPopulationQuantityDisplays[i].ChangeAmount(quantities[i]);
                    traitPopulationQuantityDisplays[i].Refresh();
                }
            }
        }
    }
}
