using System;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Couple.Affection;
using UnityEngine;

namespace Kingdom.Run.Couple
{
    /// <summary>
    /// Town owner of everything about couples: the dating and meeting spaces, built at Init as
    /// runtime copies of the assigned assets, and the settings for affinity, charisma, affection,
    /// couple history and parenthood.
    /// </summary>
    [CreateAssetMenu(fileName = "DatingOwner 01", menuName = "Kingdom/Couple/New DatingOwner")]
    public class DatingOwner : Framework.Owner, ISerializable, IAccessibleToPlayer
    {
        public class DatingOwnerSerialized : ISerializedData
        {
            public DatingSpace.DatingSpaceSerialized DatingSpaceSerialized { get; set; }
            public MeetingSpace.MeetingSpaceSerialized MeetingSpaceSerialized { get; set; }
            public bool IsAccessibleToPlayerSerialized { get; set; }
        }

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action OnShowDebugChanged = () => { };
        public event Action<bool> OnIsAccessibleToPlayerChanged = _ => { };

        [SerializeField]
        private DatingSpace datingSpace;
        [SerializeField]
        private MeetingSpace meetingSpace;
        [SerializeField]
        private AffinitySettings affinitySettings;
        [SerializeField]
        private CharismaBonusSettings charismaBonusSettings;
        [SerializeField]
        private CoupleAffectionSettings coupleAffectionSettings;
        [SerializeField]
        private CoupleHistorySettings coupleHistorySettings;
        [SerializeField]
        private CoupleParenthoodSettings coupleParenthoodSettings;

        public DatingSpace DatingSpace { get; private set; }
        public MeetingSpace MeetingSpace { get; private set; }
        public AffinitySettings AffinitySettings => affinitySettings;
        public CharismaBonusSettings CharismaBonusSettings => charismaBonusSettings;
        public CoupleAffectionSettings CoupleAffectionSettings => coupleAffectionSettings;
        public CoupleHistorySettings CoupleHistorySettings => coupleHistorySettings;
        public CoupleParenthoodSettings CoupleParenthoodSettings => coupleParenthoodSettings;
        public bool IsAccessibleToPlayer { get; private set; } = true;

        public void ChangeIsAccessibleToPlayer(bool newAccessible)
        {
            if (newAccessible == IsAccessibleToPlayer)
                return;

            IsAccessibleToPlayer = newAccessible;
            OnIsAccessibleToPlayerChanged(IsAccessibleToPlayer);
        }

        /// <summary>
        /// The settings are shared with the template; the spaces are only referenced here and get
        /// their runtime copies in Init.
        /// </summary>
        public override void Copy(Framework.Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);

            DatingOwner ownerSource = ownerToCopy as DatingOwner;
            datingSpace = ownerSource.datingSpace;
            meetingSpace = ownerSource.meetingSpace;
            affinitySettings = ownerSource.affinitySettings;
            charismaBonusSettings = ownerSource.charismaBonusSettings;
            coupleAffectionSettings = ownerSource.coupleAffectionSettings;
            coupleHistorySettings = ownerSource.coupleHistorySettings;
            coupleParenthoodSettings = ownerSource.coupleParenthoodSettings;
        }

        /// <summary>
        /// A save only tells the meeting space not to deal new pickup lines; the saved state itself
        /// comes back through Deserialize, once the villagers exist.
        /// </summary>
        public void Init(DatingOwnerSerialized datingOwnerSave = null)
        {
            base.Init(datingOwnerSave);

            coupleAffectionSettings.Init();
            coupleHistorySettings.Init();
            coupleParenthoodSettings.Init();

            DatingSpace = CreateInstance<DatingSpace>();
            DatingSpace.Copy(datingSpace);
            DatingSpace.Init();

            MeetingSpace = CreateInstance<MeetingSpace>();
            MeetingSpace.Copy(meetingSpace);
            MeetingSpace.Init(datingOwnerSave?.MeetingSpaceSerialized);
        }

        /// <summary>
        /// Needs the villager owner, so it runs after the villagers are created.
        /// </summary>
        public void InitCheckOnVillagerRemoved()
        {
            MeetingSpace.InitCheckRemoveVillager();
        }

        public ISerializedData Serialize()
        {
            return new DatingOwnerSerialized
            {
                DatingSpaceSerialized = DatingSpace.Serialize() as DatingSpace.DatingSpaceSerialized,
                MeetingSpaceSerialized = MeetingSpace.Serialize() as MeetingSpace.MeetingSpaceSerialized,
                IsAccessibleToPlayerSerialized = IsAccessibleToPlayer,
            };
        }

        public void Deserialize(ISerializedData serializedData)
        {
            DatingOwnerSerialized datingOwnerSerialized = serializedData as DatingOwnerSerialized;

            DatingSpace.Deserialize(datingOwnerSerialized.DatingSpaceSerialized);
            MeetingSpace.Deserialize(datingOwnerSerialized.MeetingSpaceSerialized);
            IsAccessibleToPlayer = datingOwnerSerialized.IsAccessibleToPlayerSerialized;
        }
    }
}
