/*
 * Spreads a ResourceCosts collection over a fixed array of single-cost displays by index, then
 * shows or hides them. ChangeCosts binds each slot once per distinct costs object. Refresh sets
 * visibility and refreshes only the slots that hold a cost.
 */
using UnityEngine;
using Sirenix.Utilities;
using Kingdom.Run.Resource.Display.ResourceDisplays;
using Kingdom.Run.Town;

namespace Kingdom.Run.Resource.Display
{
    public class ResourceCostsGroupDisplay : MonoBehaviour
    {
        #region Costs
        public ResourceCosts ResourceCosts { get; private set; }
        #endregion

        #region Display
        [SerializeField]
        private CanvasGroup costsCanvasGroup;

        [SerializeField]
        private ResourceCostDisplay[] resourceCostDisplays;
        #endregion

        #region Change Cost
        /// <summary>
        /// Slots past the cost count, or all slots when the costs are null or empty, get a null
        /// cost, which removes their handlers. With two costs and three slots, slot 2 is unbound.
        /// </summary>
        public virtual void ChangeCosts(ResourceCosts newResourceCosts)
        {
            if (newResourceCosts == ResourceCosts)
                return;

            for (int i = 0; i < resourceCostDisplays.Length; i++)
            {
                resourceCostDisplays[i].ChangeCost(newResourceCosts != null && !newResourceCosts.Costs.IsNullOrEmpty() && newResourceCosts.Costs.Length > i ? newResourceCosts.Costs[i] : null);
            }

            ResourceCosts = newResourceCosts;
        }
        #endregion

        #region Refresh
        public void Refresh()
        {
            // A null ResourceCosts or null Costs hides the whole group through alpha 0, but leaves
            // each slot's active state as it was.
            bool hasCost = ResourceCosts?.Costs != null;

            costsCanvasGroup.alpha = hasCost ? 1 : 0;

            if (hasCost)
            {
                for (int i = 0; i < resourceCostDisplays.Length; i++)
                {
                    bool validIndex = ResourceCosts.Costs.Length > i;

                    resourceCostDisplays[i].gameObject.SetActive(validIndex);

                    if (validIndex)
                    {
                        resourceCostDisplays[i].Refresh();
                    }
                }
            }
        }
        #endregion
    }
}
