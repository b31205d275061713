/*
 * Shows one visual variant of a house for each house size and swaps between them as the linked
 * house changes size. Init must run before ChangeHouse: it picks one random HouseWorld per size
 * row and deactivates every variant. ChangeHouse moves the size-change subscription to the new
 * house and hides the current variant. RefreshSize then activates the variant at index House.Size
 * and hands it the house.
 */
using System;
using Kingdom.Application.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.House
{
    public class HouseWorldGroup : SerializedMonoBehaviour
    {

        [SerializeField] private HouseLotWorld linkedHouseLotWorld = null;
        /// <summary>
        /// This is a jagged array: the outer index is the house size, and the inner array holds
        /// interchangeable variants for that size.
        /// </summary>
        [SerializeField] private HouseWorld[][] refHousesWorld = null;

        private HouseWorld[] usedHousesWorld;

        public House LinkedHouse { get; private set; }
        public HouseLotWorld HouseLotWorld => linkedHouseLotWorld;

        public void ChangeHouse(House newHouse)
        {
            if (newHouse == LinkedHouse) return;

            if (LinkedHouse != null)
            {
                LinkedHouse.OnLiveableSizeChanged -= RefreshSize;
            }

            if (newHouse != null)
            {
                newHouse.OnLiveableSizeChanged += RefreshSize;
            }

            // Resetting currentSize to -1 makes RefreshSize redisplay even when the new house has
            // the same size as the old one.
            if (currentSize != -1)
            {
                usedHousesWorld[currentSize].ChangeHouse(null);
                usedHousesWorld[currentSize].gameObject.SetActive(false);
                currentSize = -1;
            }

            LinkedHouse = newHouse;
            RefreshSize();
        }

        public void Init()
        {
            usedHousesWorld = new HouseWorld[refHousesWorld.Length];
            for (int i = 0; i < usedHousesWorld.Length; i++)
            {
                usedHousesWorld[i] = refHousesWorld[i].RandomElement();
                Array.ForEach(refHousesWorld[i], (HouseWorld houseWorld) => { houseWorld.gameObject.SetActive(false); });
            }
        }

        public void Refresh()
        {
            if (LinkedHouse != null && currentSize != -1) usedHousesWorld[currentSize].Refresh();
        }

        /// <summary>
        /// -1 means no variant is displayed.
        /// </summary>
        private int currentSize = -1;

        private void RefreshSize()
        {
            // The size indexes usedHousesWorld directly, so a size-2 house shows
            // usedHousesWorld[2]. Sizes must stay below the number of rows.
            if (LinkedHouse == null || LinkedHouse.Size == currentSize) return;

            if (currentSize != -1)
            {
                // Passing null to the old variant unhooks it from the house's family events before
                // it is hidden.
                usedHousesWorld[currentSize].ChangeHouse(null);
                usedHousesWorld[currentSize].gameObject.SetActive(false);
            }

            usedHousesWorld[LinkedHouse.Size].ChangeHouse(LinkedHouse);
            usedHousesWorld[LinkedHouse.Size].Refresh();
            usedHousesWorld[LinkedHouse.Size].gameObject.SetActive(true);

            currentSize = LinkedHouse.Size;
        }
    }
}
