/*
 * Holds the player's meta currency and the list of unlocked meta ids, and saves and restores both
 * through a nested serialized form. Init restores saved data when it is given, then publishes the
 * object through the static Instance, which the ratio query and the dev console command read.
 * Unlocking a new id raises the static OnArtworkUnlocked event. The completion ratio counts unlock
 * ids taken from the pages of the MetaUnlockView singleton.
 */
using System;
using Kingdom.Application.Save;
using Kingdom.Application.Input;
using System.Collections.Generic;
using Kingdom.Application.Localisation;
using TPLib;
using UnityEngine;
using TPLib.Debugging.Console;
using Framework;
using Framework.Save;

namespace Kingdom.Application.MetaUnlock
{
    [CreateAssetMenu(fileName = "MetaUnlock", menuName = "Kingdom/MetaUnlock/New MetaUnlock")]
    public class MetaUnlock : Owner, ISerializable
    {   
        [SerializeField] MetaUnlockSettings unlocksSettings;

        /// <summary>
        /// Starts with an empty handler, so invoking it works even when nothing has subscribed.
        /// </summary>
        public static event Action OnArtworkUnlocked = () => { };

        /// <summary>
        /// Set at the end of Init, so it refers to the most recently initialised object.
        /// </summary>
        public static MetaUnlock Instance { get; private set; }
        public MetaUnlockSettings UnlocksSettings => unlocksSettings;
        public int MetaMoney { get; protected set; }
        public List<string> UnlockedMetaIds { get; protected set; } = new List<string>();

        public override void Copy(Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);
            MetaUnlock newMetaUnlock = ownerToCopy as MetaUnlock;

            // This override copies only the settings reference from the source; money and unlocked
            // ids are left as they are.
            unlocksSettings = newMetaUnlock.unlocksSettings;
        }

        public override void Init(ISerializedData serializedData = null)
        {
            base.Init(serializedData);

            if (serializedData != null)
            {
                Deserialize(serializedData);
            }

            // Assigned after deserialisation, so anything reading Instance sees the restored money
            // and ids.
            Instance = this;
        }

        public void ChangeMetaMoney(int value)
        {
            // Caps the total from above only: with 997 and a value of 5 the result is 999.
            MetaMoney = Mathf.Min((MetaMoney + value), 999);
        }

        public void AddUnlockedMetaIndex(string id)
        {
            // Duplicates are ignored, so the event fires once per distinct id.
            if (UnlockedMetaIds.Contains(id))
            {
                return;
            }
            else
            {
                UnlockedMetaIds.Add(id);
                OnArtworkUnlocked?.Invoke();
            }   
        }

        public bool GetUnlockedMetaStatus(string id)
        {
            return UnlockedMetaIds.Contains(id);
        }

        public int GetUnlockedMetaRatio()
        {
            int unlockedIndexCount = 0;
            int maxUnlockedIndex = 0;

            // Every unlock on every page of the view's page holder adds to the denominator, and
            // those whose id is in UnlockedMetaIds add to the numerator.
            for (int i = 0; i < TPSingleton<MetaUnlockView>.Instance.PageHolder.ArrayPages.Length; i++)
            {
                for (int j = 0; j < TPSingleton<MetaUnlockView>.Instance.PageHolder.ArrayPages[i].ArrayUnlocks.Length; j++)
                {
                    maxUnlockedIndex++;
                    if (Instance.GetUnlockedMetaStatus(TPSingleton<MetaUnlockView>.Instance.PageHolder.ArrayPages[i].ArrayUnlocks[j].Id))
                    {
                        unlockedIndexCount++;
                    }
                }
            }

            // Converts the counts to a rounded percentage: 7 unlocked out of 20 gives 100/20*7 =
            // 35, and 1 out of 3 gives 33.3, which rounds to 33.
            return Mathf.RoundToInt(100f / maxUnlockedIndex * unlockedIndexCount);
        }

        #region Dev Console Commands 

        /// <summary>
        /// Console command that adds the given amount (5 by default) through the same 999 cap, then
        /// calls the view's RefreshUI and RefreshPage so the new total shows.
        /// </summary>
        [DevConsoleCommand("MetaMoneyIncrease")]
        public static void DBG_MetaMoneyIncrease(int value = 5)
        {
            Instance.ChangeMetaMoney(value);
            TPSingleton<MetaUnlockView>.Instance.RefreshUI();
            TPSingleton<MetaUnlockView>.Instance.RefreshPage();
        }

        #endregion

        // Deserialization
        public void Deserialize(ISerializedData serializedData)
        {
            MetaUnlockSerialized metaSerialized = serializedData as MetaUnlockSerialized;
            
            MetaMoney = metaSerialized.MetaMoney;
            // The list from the saved data becomes the live list itself.
            UnlockedMetaIds = metaSerialized.UnlockedMetaIds;
        }
        
        // Serialization
        public ISerializedData Serialize()
        {
            // The returned object holds the same UnlockedMetaIds list instance, not a snapshot.
            return new MetaUnlockSerialized()
            {
                MetaMoney = MetaMoney,
                UnlockedMetaIds = UnlockedMetaIds
            };
        }

        // Used to serialize and deserialize ONLY what's needed.
        public class MetaUnlockSerialized : ISerializedData
        {
            public int MetaMoney { get; set; }
            public List<string> UnlockedMetaIds{ get; set; }
        }
    }
}
