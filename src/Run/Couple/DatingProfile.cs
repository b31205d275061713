using System;
using System.Collections.Generic;
using Framework.Save;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Couple
{
    /// <summary>
    /// A villager's side of dating: whom it has dated and seen in the meeting space, the nopes it
    /// paid, its pickup line, and the stats its profile hides ("?") until its first date.
    /// </summary>
    [CreateAssetMenu(fileName = "Dating Profile 01", menuName = "Kingdom/Couple/Dating Profile")]
    public class DatingProfile : SerializedScriptableObject, ISerializable
    {
        public class DatingProfileSerialized : ISerializedData
        {
            public List<string> DatingHistory { get; set; }
            public List<string> SeenProfilesHistory { get; set; }
            public int NopePaidCount { get; set; }
            public string PickupLineLocaKey { get; set; }
        }

        /// <summary>
        /// A stat of the profile that stays locked until revealed.
        /// </summary>
        public class HiddenStat
        {
            public event Action OnLockedChanged = () => { };

            public bool IsLocked { get; private set; } = true;

            public void Reveal()
            {
                if (!IsLocked)
                {
                    return;
                }

                IsLocked = false;
                OnLockedChanged();
            }
        }

        [SerializeField]
        private Stat.Stat[] hiddenStats;

        private List<string> datingHistory = new List<string>();
        private List<string> seenProfilesHistory = new List<string>();
        private string pickupLineLocaKey;

        public event Action OnNopePaidCountChanged = () => { };

        public Villager.Villager LinkedVillager { get; set; }

        /// <summary>
        /// Keyed by stat id; built by Init from the hidden stats of the template.
        /// </summary>
        public Dictionary<string, HiddenStat> HiddenStats { get; private set; }

        public int NopePaidCount { get; private set; }

        /// <summary>
        /// Dealt by the meeting space the first time it is asked for, then kept.
        /// </summary>
        public string PickupLineLocaKey => pickupLineLocaKey ??= MeetingSpace.Instance.GetPickupLineLocaKey();

        public void Copy(DatingProfile datingProfileToCopy)
        {
            hiddenStats = datingProfileToCopy.hiddenStats;
        }

        public void Init(DatingProfileSerialized datingProfileSave = null)
        {
            HiddenStats = new Dictionary<string, HiddenStat>();
            if (hiddenStats != null)
            {
                foreach (Stat.Stat stat in hiddenStats)
                {
                    HiddenStats[stat.Id] = new HiddenStat();
                }
            }
        }

        public bool IsLocked(string statId)
        {
            return HiddenStats != null && HiddenStats.TryGetValue(statId, out HiddenStat hiddenStat) && hiddenStat.IsLocked;
        }

        /// <summary>
        /// Dating someone reveals this profile's hidden stats.
        /// </summary>
        public void AddToDatingHistory(Villager.Villager villager)
        {
            if (!datingHistory.Contains(villager.Id))
            {
                datingHistory.Add(villager.Id);
            }

            RevealHiddenStats();
        }

        public bool HasAlreadyDated(Villager.Villager villager)
        {
            return villager != null && datingHistory.Contains(villager.Id);
        }

        public void AddToSeenProfilesHistory(Villager.Villager villager)
        {
            if (!seenProfilesHistory.Contains(villager.Id))
            {
                seenProfilesHistory.Add(villager.Id);
            }
        }

        public void IncrementNopePaidCount()
        {
            NopePaidCount++;
            OnNopePaidCountChanged();
        }

        /// <summary>
        /// Back to a fresh profile: histories and nopes cleared, stats hidden again and a new
        /// pickup line on next request.
        /// </summary>
        public void Reset()
        {
            datingHistory.Clear();
            seenProfilesHistory.Clear();
            pickupLineLocaKey = null;
            Init();
            NopePaidCount = 0;
            OnNopePaidCountChanged();
        }

        private void RevealHiddenStats()
        {
            foreach (HiddenStat hiddenStat in HiddenStats.Values)
            {
                hiddenStat.Reveal();
            }
        }

        public ISerializedData Serialize()
        {
            return new DatingProfileSerialized
            {
                DatingHistory = datingHistory,
                SeenProfilesHistory = seenProfilesHistory,
                NopePaidCount = NopePaidCount,
                PickupLineLocaKey = pickupLineLocaKey,
            };
        }

        /// <summary>
        /// Requires Init first; a profile that has dated gets its stats revealed again.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            DatingProfileSerialized datingProfileSerialized = serializedData as DatingProfileSerialized;

            datingHistory = datingProfileSerialized.DatingHistory ?? new List<string>();
            seenProfilesHistory = datingProfileSerialized.SeenProfilesHistory ?? new List<string>();
            NopePaidCount = datingProfileSerialized.NopePaidCount;
            pickupLineLocaKey = datingProfileSerialized.PickupLineLocaKey;

            if (datingHistory.Count > 0)
            {
                RevealHiddenStats();
            }
        }
    }
}
