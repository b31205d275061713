/*
 * Shows the number of living villagers held by the town manager's villager owner in a text field,
 * and re-raises that owner's villager added and removed events as this component's own events.
 * Start writes the count once, then subscribes the refresh to list changes and the two forwarders
 * to the owner's events. OnDestroy removes all three handlers, but only while the town manager
 * singleton still exists. Start expects the town manager and its villager owner to be present.
 */
using System;
using TMPro;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Villager
{
    public class VillagerCountHUD : MonoBehaviour
    {
        /// <summary>
        /// Both events start with an empty handler, so raising them needs no null check even when
        /// nothing has subscribed.
        /// </summary>
        public event Action<Villager> OnCountVillagerAdded = (a) => { };
        public event Action<Villager> OnCountVillagerRemoved = (a) => { };

        [SerializeField] private TextMeshProUGUI villagerCountText;

        #region Display
        /// <summary>
        /// When the town manager or its villager owner is missing, this returns without writing, so
        /// the text keeps its previous value.
        /// </summary>
        private void RefreshCount()
        {
            if (TPSingleton<Town.TownManager>.Exist() == false) return;
            if (TPSingleton<Town.TownManager>.Instance.VillagerOwner == null) return;

            villagerCountText.text = $"{TPSingleton<Town.TownManager>.Instance.VillagerOwner.LivingVillagers.Count}";
        }
        #endregion Display

        #region Unity Callbacks
        private void Start()
        {
            // Refreshing before subscribing makes the text correct before the first list change
            // event arrives.
            RefreshCount();
            TPSingleton<Town.TownManager>.Instance.VillagerOwner.OnVillagerListChanged += RefreshCount;

            TPSingleton<Town.TownManager>.Instance.VillagerOwner.OnVillagerAdded += TriggerOnCountVillagerAdded;
            TPSingleton<Town.TownManager>.Instance.VillagerOwner.OnVillagerRemoved += TriggerOnCountVillagerRemoved;
        }

        private void OnDestroy()
        {
            // When the town manager singleton is already gone during teardown, unsubscribing is
            // skipped.
            if (TPSingleton<Town.TownManager>.Exist())
            {
                TPSingleton<Town.TownManager>.Instance.VillagerOwner.OnVillagerListChanged -= RefreshCount;
                TPSingleton<Town.TownManager>.Instance.VillagerOwner.OnVillagerAdded -= TriggerOnCountVillagerAdded;
                TPSingleton<Town.TownManager>.Instance.VillagerOwner.OnVillagerRemoved -= TriggerOnCountVillagerRemoved;
            }
        }

        /// <summary>
        /// Forwarding lets listeners of this HUD react to additions without subscribing to the
        /// villager owner themselves.
        /// </summary>
        private void TriggerOnCountVillagerAdded(Villager newVillager)
        {
            OnCountVillagerAdded(newVillager);
        }

        private void TriggerOnCountVillagerRemoved(Villager newVillager)
        {
            OnCountVillagerRemoved(newVillager);
        }
        #endregion Unity Callbacks
    }
}
