/*
 * Count badge: subclasses supply GetCount, and the count is refreshed in Start and then on every
 * villager list, castle, house or family change. RefreshCount shows the dot for any nonzero count.
 * Only when the count differs from the last one does it rewrite the text and punch. Start
 * refreshes before Init subscribes, and OnDestroy unsubscribes through Delete.
 */
using Kingdom.Run.Building.Castle;
using Kingdom.Run.Family;
using Kingdom.Run.House;
using Kingdom.Run.Town;
using TMPro;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.Generic.Notification
{
    public abstract class CountNotificationDisplay : NotificationDisplay
    {
        public static class Constants
        {
            /// <summary>
            /// Shown for counts of 10 and above.
            /// </summary>
            public const string MaxCountString = "9+";
        }
        
        [SerializeField] 
        private GameObject countDot;
        
        [SerializeField]
        private TMP_Text countText;

        /// <summary>
        /// Starts at 0, so a first count of 0 sets no text and does not punch.
        /// </summary>
        private int previousNb;
        
        protected abstract int GetCount();

        protected override void RefreshNotification()
        {
            RefreshCount(GetCount());
        }

        protected void RefreshCount(int count)
        {
            // An unchanged count only keeps the dot in sync.
            if (count == previousNb)
            {
                countDot.SetActive(count != 0);
                return;
            }

            countDot.SetActive(count != 0);
            
            // For example, 7 shows "7" and 12 shows "9+".
            countText.text = count < 10 ? count.ToString() : Constants.MaxCountString;

            Punch();
            previousNb = count;
        }

        protected virtual void Init()
        {
            TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerListChanged += RefreshNotification;
            Castle.OnCastleChanged += RefreshNotification;
            House.OnHouseChanged += RefreshNotification;
            Family.OnFamilyChanged += RefreshNotification;
        }
        
        protected virtual void Delete()
        {
            // TownManager can already be gone when this is destroyed, so its event is unhooked
            // only when it exists. The static events need no check.
            if (TPSingleton<TownManager>.Exist())
            {
                TPSingleton<TownManager>.Instance.VillagerOwner.OnVillagerListChanged -= RefreshNotification;
            }

            Castle.OnCastleChanged -= RefreshNotification;
            House.OnHouseChanged -= RefreshNotification;
            Family.OnFamilyChanged -= RefreshNotification;
        }

        protected virtual void OnDestroy()
        {
            Delete();
        }

        protected virtual void Start()
        {
            RefreshNotification();
            Init();
        }
    }
}
