/*
 * Chooses which resources the trading popup's short resource bar shows. Heart and vegetable are
 * always included. While trading is open, the asked and given resources of each available trading
 * space are added. The bar recomputes on trade availability changes only between Show and Hide.
 */
namespace Kingdom.Run.Neighbourhood.NeighbourhoodPopup
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Framework.Save;
    using Framework.UI;
    using Kingdom.Run.Resource.Display;
    using Kingdom.Run.Town;
    using Kingdom.Run.Tutorial;
    using Sirenix.OdinInspector;
    using Sirenix.Utilities;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using TPLib;

    public class NeighbourhoodPopupTradingResourceBar : MonoBehaviour
    {
        [SerializeField] ResourcesShortBarDisplay resourcesShortBarDisplay = null;

        private List<string> resourceList;

        public void Show()
        {
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.OnTradeAvailableChanged += Refresh;
        }

        public void Hide()
        {
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.OnTradeAvailableChanged -= Refresh;
        }

        public void Refresh()
        {
            // The list is rebuilt from scratch on each refresh.
            resourceList = new List<string>();
            this.resourceList.Add("Heart");
            this.resourceList.Add("Vegetable");
            for (int i = 0; i < TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingSpaceInfo.Length; i++)
            {
                // Only spaces whose status is Available count, and only while trading is available
                // at all.
                if (TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.IsTradingAvailable && (NeighbourhoodPopupTradingSpace.EnumStatus)TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingSpaceInfo[i].Status == NeighbourhoodPopupTradingSpace.EnumStatus.Available)
                {
                    // New ids are inserted at the front and duplicates are skipped, so for one
                    // space asking resource A and giving resource B the order becomes B, A, Heart,
                    // Vegetable.
                    if (!this.resourceList.Contains(TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingSpaceInfo[i].ResourceAsked.Resource.Id))
                    {
                        this.resourceList.Insert(0, TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingSpaceInfo[i].ResourceAsked.Resource.Id);
                    }
                    if (!this.resourceList.Contains(TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingSpaceInfo[i].ResourceGiven.Resource.Id))
                    {
                        this.resourceList.Insert(0, TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingSpaceInfo[i].ResourceGiven.Resource.Id);
                    }
                }
            }

            Run.Resource.Resource[] resArr = new Run.Resource.Resource[resourceList.Count];
            for (var i = 0; i < resourceList.Count; i++)
            {
                // Ids are resolved to the town's resource objects in the same order.
                resArr[i] = TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(resourceList[i]);
            }

            // Replaces the bar's resources with this ordered set.
            this.resourcesShortBarDisplay.ChangeLinkedResources(resArr);
        }
    }
}
