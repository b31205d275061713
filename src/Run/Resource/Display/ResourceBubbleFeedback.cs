/*
 * Bubble content that fills a fixed set of amount displays from an array of amounts.
 */
using UnityEngine;

using Kingdom.Application.Generic.Feedback;

namespace Kingdom.Run.Resource.Display
{
    public class ResourceBubbleFeedback : BubbleFeedback
    {
        [SerializeField]
        private ResourceAmountDisplay[] resourceAmountDisplays;

        /// <summary>
        /// Slots beyond the length of the amounts array are hidden, and amounts beyond the slot
        /// count are not shown. With three slots and two amounts, slots 0 and 1 are filled and
        /// refreshed and slot 2 is deactivated.
        /// </summary>
        public void SetContent(ResourceAmount[] amounts)
        {
            for(int i = 0; i < resourceAmountDisplays.Length; i++)
            {
                bool validIndex = i < amounts.Length;

                resourceAmountDisplays[i].gameObject.SetActive(validIndex);

                if (validIndex)
                {
                    resourceAmountDisplays[i].ChangeAmount(amounts[i]);
                    resourceAmountDisplays[i].Refresh();
                }
            }
        }
    }

}
