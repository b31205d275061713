/*
 * Configures and runs a date between two villagers. Init builds the runtime state from this
 * asset's settings: two dating slots, a single space, the location data and a scenes player.
 * StartSeducing forms a PotentialCouple from the two slot villagers, starts the scenes and records
 * each villager in the other's dating history. The scenes player's abort callback stops the date
 * with an abort reason. Its completion callback resolves the date into a marriage on success or a
 * stop otherwise. Init must run before StartSeducing, Serialize or Deserialize, because those use
 * the slots Init creates.
 */
using System;
using Framework.Save;
using Kingdom.Run.Couple;
using Kingdom.Run.Couple.DatingScene;
using Kingdom.Run.Neighbourhood;
using Kingdom.Run.Resource;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Couple
{
    [CreateAssetMenu(fileName = "Dating Space 01", menuName = "Kingdom/Couple/Dating Space", order = 0)]
    public class DatingSpace : SerializedScriptableObject, ISerializable
    {
        public class DatingSpaceSerialized : ISerializedData
        {
            public DatingSlot.DatingSlotSerialized LeftSlot { get; set; }
            public DatingSlot.DatingSlotSerialized RightSlot { get; set; }
            public PotentialCouple.PotentialCoupleSerialized Couple { get; set; }
            public DatingLocationPool.DatingLocationPoolSerialized DatingLocationPool { get; set; }
        }
        
        #region variables and properties
        
        /// <summary>
        /// Resolves through the town manager's dating owner, so it is null whenever no town manager
        /// exists. Exist only tests this.
        /// </summary>
        public static DatingSpace Instance
        {
            get
            {
                if (!TownManager.Exist())
                    return null;
                return TownManager.Instance.DatingOwner.DatingSpace;
            }
        }
        
        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event Action OnPotentialCoupleChanged = () => { };
        public event Action<bool> OnDatedEnded = _ => { };
        public event Action<bool> OnResolvingDate = _ => { };
        
        /// <summary>
        /// These static events are shared by every instance and carry both villagers of the date.
        /// </summary>
        public static event Action<Run.Villager.Villager, Run.Villager.Villager> OnVillagersDateStarted = (_, _) => { };
        public static event Action<Run.Villager.Villager, Run.Villager.Villager, DatingStopReason> OnVillagersDateStopped = (_, _, _) => { };


        /// <summary>
        /// The left and right slots are templates. Init copies them into the runtime
        /// SingleVillagerSlot and DatingProfileVillagerSlot, which are the ones saved and used.
        /// </summary>
        [SerializeField]
        private DatingSlot leftDatingSlot;
        [SerializeField]
        private DatingSlot rightDatingSlot;
        [SerializeField]
        private DatingLocationItems datingLocationItems;
        [SerializeField]
        private DatingLocationPool datingLocationPool;
        /// <summary>
        /// Template for the scenes player that Init creates. This referenced asset is copied, not
        /// played.
        /// </summary>
        [SerializeField]
        private DatingScenesPlayer refDatingScenesPlayer;

        [Tooltip("Used at the end of the date. We used a affection value instead of a good answers count to handle future bonuses.")]
        [SerializeField, Range(0f, 1f)]
        private float minimumAffectionToMatch;
        [Tooltip("Chances that the first topic is treated as liked, if the check fails it's treated as disliked")]
        [SerializeField, Range(0F, 1F)]
        private float optionAIsLikingTopicChance = 0.5f;
        [Tooltip("Chances that the second topic pick is liked or disliked, if the check fails the topic will be neutral")]
        [SerializeField, Range(0F, 1F)]
        private float secondTopicIsNotNeutralChance = 0.5f;
        [Tooltip("/!\\ Only for neutral topic, Chances that the second topic is treated as liked, if the check fails it's treated as disliked /!\\")]
        [SerializeField, Range(0F, 1F)]
        private float optionBIsLikingTopicChance = 0.5f;

        [Tooltip("If enabled, max answers nb & starting affection effects will combine if both are present, if disabled, they'll cancel each other")]
        [SerializeField]
        private bool combineDateTraitEffects = true;

        [SerializeField]
        private ResourceCost askTindraResourceCost;

        public DatingSlot DatingProfileVillagerSlot { get; private set; }

        public float MinimumAffectionToMatch => minimumAffectionToMatch;

        /// <summary>
        /// True only when both runtime slots are filled and MarriedCouple.CanMarry accepts the
        /// pair, with false as the third argument.
        /// </summary>
        public bool CanSeduce => SingleVillagerSlot.Villager != null && DatingProfileVillagerSlot.Villager != null && MarriedCouple.CanMarry(SingleVillagerSlot.Villager, DatingProfileVillagerSlot.Villager, false);

        public PotentialCouple PotentialCouple { get; private set; }

        public SingleSpace SingleSpace { get; private set; }
        public DatingSlot SingleVillagerSlot { get; private set; }
        public DatingLocationItems DatingLocationItems => datingLocationItems;
        public DatingLocationPool DatingLocationPool => datingLocationPool;
        public ResourceCost AskTindraResourceCost => askTindraResourceCost;

        /// <summary>
        /// When set, CheckEndOfDate raises OnDatedEnded but does not call ResolveDate, so
        /// ResolveDate must be called separately to finish the date.
        /// </summary>
        public bool HasResultTransition { get; set; }
        
        public float OptionAIsLikingTopicChance => optionAIsLikingTopicChance;
        public float SecondTopicIsNotNeutralChance => secondTopicIsNotNeutralChance;
        public float OptionBIsLikingTopicChance => optionBIsLikingTopicChance;
        public bool CombineDateTraitEffects => combineDateTraitEffects;
        
        public DatingScenesPlayer DatingScenesPlayer { get; private set; }
        
        #endregion
        
        #region public methods

        public static bool Exist()
        {
            return Instance != null;
        }

        /// <summary>
        /// Copies every serialized setting from another asset. Runtime state, such as the slots,
        /// couple, single space and scenes player, is not copied.
        /// </summary>
        public void Copy(DatingSpace datingSpotToCopy)
        {
            leftDatingSlot = datingSpotToCopy.leftDatingSlot;
            rightDatingSlot = datingSpotToCopy.rightDatingSlot;
            datingLocationItems = datingSpotToCopy.datingLocationItems;
            datingLocationPool = datingSpotToCopy.datingLocationPool;
            refDatingScenesPlayer = datingSpotToCopy.refDatingScenesPlayer;
            minimumAffectionToMatch = datingSpotToCopy.minimumAffectionToMatch;
            askTindraResourceCost = datingSpotToCopy.askTindraResourceCost;
            optionAIsLikingTopicChance = datingSpotToCopy.optionAIsLikingTopicChance;
            secondTopicIsNotNeutralChance = datingSpotToCopy.secondTopicIsNotNeutralChance;
            optionBIsLikingTopicChance = datingSpotToCopy.optionBIsLikingTopicChance;
            combineDateTraitEffects = datingSpotToCopy.combineDateTraitEffects;
        }
        
        /// <summary>
        /// Creates new slots on every call, discarding any previous villagers and couple. The
        /// scenes player is created only once, so repeated calls don't subscribe the end-of-date
        /// handlers twice.
        /// </summary>
        public void Init()
        {
            SingleVillagerSlot = new DatingSlot();
            SingleVillagerSlot.Copy(leftDatingSlot);
            SingleVillagerSlot.Init();
            
            DatingProfileVillagerSlot = new DatingSlot();
            DatingProfileVillagerSlot.Copy(rightDatingSlot);
            DatingProfileVillagerSlot.Init();
            
            SingleSpace = new SingleSpace();
            PotentialCouple = null;

            DatingLocationItems.Init();
            DatingLocationPool.Init(null);

            if (DatingScenesPlayer == null)
            {
                DatingScenesPlayer = CreateInstance<DatingScenesPlayer>();
                DatingScenesPlayer.Copy(refDatingScenesPlayer);
                DatingScenesPlayer.OnAbortPlayingScenes += CheckDateAborted;
                DatingScenesPlayer.OnPlayingScenesComplete += CheckEndOfDate;
            }
        }

        /// <summary>
        /// Requires a potential couple. Listeners hear the outcome before the couple is married or
        /// the date is stopped with the default DateFailed reason.
        /// </summary>
        public void ResolveDate()
        {
            OnResolvingDate(PotentialCouple.IsSuccessful);
            
            if (PotentialCouple.IsSuccessful)
                PotentialCouple.Marry();
            else StopSeducing();
        }

        public void StartSeducing()
        {
            // Both slots must hold villagers, since the log message reads both ids.
            TownManager.Instance.DatingOwner.Log(SingleVillagerSlot.Villager.Id + " " + DatingProfileVillagerSlot.Villager.Id + " and start seducing.", CLogLevel.Verbose);

            PotentialCouple = new PotentialCouple(SingleVillagerSlot.Villager, DatingProfileVillagerSlot.Villager);
            
            DatingScenesPlayer.Instance.Init();
            DatingScenesPlayer.StartPlayingScenes();
            
            // Each villager records the other, so the history is symmetric.
            SingleVillagerSlot.Villager.DatingProfile.AddToDatingHistory(DatingProfileVillagerSlot.Villager);
            DatingProfileVillagerSlot.Villager.DatingProfile.AddToDatingHistory(SingleVillagerSlot.Villager);

            SingleSpace.UnSubmitVillager();

            OnPotentialCoupleChanged();
            
            // The single villager reported here is read from SingleSpace's slot, while the profile
            // villager comes from this space's own slot.
            OnVillagersDateStarted(SingleSpace.SingleVillagerSlot.Villager, DatingProfileVillagerSlot.Villager);
        }
        
        /// <summary>
        /// Requires a potential couple and two filled slots. The couple's events are removed before
        /// it is dropped, so the discarded couple no longer reacts to them.
        /// </summary>
        public void StopSeducing(DatingStopReason reason = DatingStopReason.DateFailed)
        {
            TownManager.Instance.DatingOwner.Log(SingleVillagerSlot.Villager.Id + " " + DatingProfileVillagerSlot.Villager.Id + " and stop seducing.", CLogLevel.Verbose);

            PotentialCouple.RemoveCoupleEvents();
            PotentialCouple = null;
            
            OnPotentialCoupleChanged();
            
            OnVillagersDateStopped(SingleSpace.SingleVillagerSlot.Villager, DatingProfileVillagerSlot.Villager, reason);
        }
        
        #endregion

        #region protected

        protected void CheckDateAborted()
        {
            // Any abort from the scenes player ends the date with the DateAborted reason instead
            // of DateFailed.
            StopSeducing(DatingStopReason.DateAborted);
        }

        protected void CheckEndOfDate()
        {
            // Success is reported as false when no couple exists at completion.
            OnDatedEnded(PotentialCouple != null && PotentialCouple.IsSuccessful);
            if (!HasResultTransition) ResolveDate();
        }
        
        /// <summary>
        /// Unhooks the handlers added in Init, so the scenes player no longer calls into this asset
        /// after it is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (DatingScenesPlayer != null)
            {
                DatingScenesPlayer.OnAbortPlayingScenes -= CheckDateAborted;
                DatingScenesPlayer.OnPlayingScenesComplete -= CheckEndOfDate;
            }
        }
        
        #endregion
        
        public void Deserialize(ISerializedData serializedData)
        {
            DatingSpaceSerialized datingSpaceSerialized = serializedData as DatingSpaceSerialized;

            // Slots load first because a restored couple is built from their villagers.
            // OnPotentialCoupleChanged fires only when a couple was saved.
            SingleVillagerSlot.Deserialize(datingSpaceSerialized.LeftSlot);
            DatingProfileVillagerSlot.Deserialize(datingSpaceSerialized.RightSlot);
            
            if (datingSpaceSerialized.Couple != null)
            {
                PotentialCouple = new PotentialCouple(SingleVillagerSlot.Villager, DatingProfileVillagerSlot.Villager);
                PotentialCouple.Deserialize(datingSpaceSerialized.Couple);
                OnPotentialCoupleChanged();
            }
            
            DatingLocationPool.Deserialize(datingSpaceSerialized.DatingLocationPool);
        }

        /// <summary>
        /// Couple is saved as null when no date is running, and Deserialize reads that as no couple
        /// to restore.
        /// </summary>
        public ISerializedData Serialize()
        {
            return new DatingSpaceSerialized()
            {
                LeftSlot = SingleVillagerSlot.Serialize() as DatingSlot.DatingSlotSerialized,
                RightSlot = DatingProfileVillagerSlot.Serialize() as DatingSlot.DatingSlotSerialized,
                Couple = PotentialCouple?.Serialize() as PotentialCouple.PotentialCoupleSerialized,
                DatingLocationPool = DatingLocationPool.Serialize() as DatingLocationPool.DatingLocationPoolSerialized,
            };
        }
    }
}
