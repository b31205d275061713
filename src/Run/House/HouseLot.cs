/*
 * A lot groups up to four houses, links each added house back to itself and relays any house
 * change as one lot-level event. Unlocking happens once; repeated calls do nothing.
 */
using System;
using System.Collections.Generic;

namespace Kingdom.Run.House
{
    public class HouseLot
    {
        public static class Constants
        {
            public const int LotMaxHouses = 4;
        }

        public event Action OnHouseLotUnlocked = () => { };
        public event Action OnNewHouseBought = () => { };
        public event Action OnOneHouseChanged = () => { };

        public List<House> Houses { get; private set; } = new List<House>();
        public bool IsEmpty => Houses.Count == 0;
        public bool IsUnlocked { get; private set; }
        public bool IsFull => Houses.Count >= Constants.LotMaxHouses;

        public List<House> GetOtherHouses(House ourHouse)
        {
            // Null when ourHouse is not in the lot or is its only house.
            return !Houses.Contains(ourHouse) || Houses.Count <= 1 ? null : Houses.FindAll(house => house != ourHouse);
        }

        public bool TryAddHouse(House newHouse)
        {
            // A full lot rejects the house without touching it.
            if (IsFull)
            {
                return false;
            }

            newHouse.HouseLot = this;
            // Lets the lot report a change in any of its houses through OnOneHouseChanged.
            newHouse.OnThisLiveableChanged += TriggerOnOneHouseChanged;

            Houses.Add(newHouse);

            OnNewHouseBought();

            return true;
        }

        public void Unlock()
        {
            if (IsUnlocked)
            {
                return;
            }

            IsUnlocked = true;

            OnHouseLotUnlocked();
        }

        private void TriggerOnOneHouseChanged()
        {
            OnOneHouseChanged();
        }
    }
}
