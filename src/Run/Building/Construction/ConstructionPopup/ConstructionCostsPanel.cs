/*
 * Keeps a growing list of cost displays for one building and shows one display for each of its
 * resource costs. ChangeBuilding only stores the building, and Refresh first creates any missing
 * displays, then binds each cost to a display and hides the ones left over.
 */
using System.Collections.Generic;
using Kingdom.Run.Resource.Display;
using UnityEngine;

namespace Kingdom.Run.Building.Construction.ConstructionPopup
{
    public class ConstructionCostsPanel : MonoBehaviour
    {
        [SerializeField] ConstructionCostDisplay costPrefab;
        [SerializeField] Transform costParent;
        [SerializeField] List<ConstructionCostDisplay> costDisplays;

        public Kingdom.Run.Building.Building LinkedBuilding { get; private set; }

        /// <summary>
        /// Setting the same building again changes nothing. In both cases nothing is redrawn until
        /// Refresh is called.
        /// </summary>
        public void ChangeBuilding(Kingdom.Run.Building.Building newBuilding)
        {
            if (newBuilding == LinkedBuilding)
            {
                return;
            }

            LinkedBuilding = newBuilding;
        }

        public void Refresh()
        {
            // Has to run first so the loop below has a display for every cost index.
            CheckEnoughCosts();

            for (int i = 0; i < costDisplays.Count; i++)
            {
                // For example, with 4 displays and 2 costs, displays 0 and 1 are bound and shown,
                // and 2 and 3 are hidden. With no building or no costs, all are hidden.
                bool needEnable = LinkedBuilding != null && LinkedBuilding.ResourceCosts != null &&
                                  i < LinkedBuilding.ResourceCosts.Costs.Length;
                costDisplays[i].gameObject.SetActive(needEnable);
                if (needEnable)
                {
                    costDisplays[i].ChangeCost(LinkedBuilding.ResourceCosts.Costs[i]);
                    costDisplays[i].Refresh();
                }
            }
        }

        /// <summary>
        /// Only adds displays and never removes them. With 2 displays and 4 costs it creates 2 more
        /// under costParent; extra displays are only hidden by Refresh.
        /// </summary>
        void CheckEnoughCosts()
        {
            if (LinkedBuilding == null || LinkedBuilding.ResourceCosts == null ||
                costDisplays.Count >= LinkedBuilding.ResourceCosts.Costs.Length)
            {
                return;
            }

            for (int i = costDisplays.Count; i < LinkedBuilding.ResourceCosts.Costs.Length; i++)
            {
                costDisplays.Add(Instantiate(costPrefab, costParent));
            }
        }
    }
}
