/*
 * A Neighbour asset type for the recruitment pool that adds a saved MustBeReset flag, hides the
 * countdown range and turns ResumeUpdating and StopUpdating into no-ops. Serialize writes the
 * villager pattern id, the countdown and reset-timer state, the villager's own save data and the
 * flag, and logs the pattern id. Deserialize lets the base restore the rest before reading the
 * flag back.
 */
namespace Kingdom.Run.Neighbourhood.Neighbour
{
    using Framework.Save;
    using Kingdom.Run.Villager;
    using TPLib;
    using UnityEngine;

    [CreateAssetMenu(fileName = "RecruitmentNeighbour 01", menuName = "Kingdom/Neighbourhood/Neighbour/New RecruitmentNeighbour", order = 0)]
    public class RecruitmentNeighbour : Neighbour, ISerializable
    {
        /// <summary>
        /// Set from outside through ChangeMustBeReset; RecruitmentSlot clears it whenever its
        /// neighbour is reset.
        /// </summary>
        private bool mustBeReset;

        public override Neighbour NewInstance
            => ScriptableObject.CreateInstance<RecruitmentNeighbour>();
        public override bool CountdownRangeVisible
            => false;
        public override bool MustBeReset
            => mustBeReset;

        public void ChangeMustBeReset(bool newMustBeReset)
        {
            mustBeReset = newMustBeReset;
        }

        protected override void ResumeUpdating(bool forceResume = false)
        {
        }

        protected override void StopUpdating(bool forceStop = false)
        {
        }

        public override ISerializedData Serialize()
        {
            // Requires a bound Villager, since both the pattern id and the villager's save data
            // are read from it.
            RecruitmentNeighbourSerialized save = new RecruitmentNeighbourSerialized()
            {
                VillagerPatternId = Villager.IdentifierId,
              
                CountdownRange = CountdownRange,
                RemainingTimeBeforeReset = RemainingTimeBeforeReset,
                ResetTimeActive = ResetTimerActive,

                VillagerSerialized = (Villager.Serialize() as Villager.VillagerSerialized),
                MustBeReset = mustBeReset
            };

            TPSingleton<NeighbourhoodManager>.Instance.NeighbourOwner.Log("-- RecruitmentNeighbour Serialize, VillagerPatternId: " + save.VillagerPatternId + ", villager scriptable id: " + Villager.IdentifierId);
            return (save);
        }

        public override void Deserialize(ISerializedData serializedData)
        {
            base.Deserialize(serializedData);
            RecruitmentNeighbourSerialized serializedAsExpected = serializedData as RecruitmentNeighbourSerialized;

            // Read after base.Deserialize, with the payload cast to this subtype's save class.
            mustBeReset = serializedAsExpected.MustBeReset;
        }

        public class RecruitmentNeighbourSerialized : NeighbourSerialized
        {
            public bool MustBeReset { get; set; }

            /// <summary>
            /// Lets a pool load recreate this subtype from save data alone.
            /// </summary>
            public override Neighbour CreateInstance()
            {
                return ScriptableObject.CreateInstance<RecruitmentNeighbour>();
            }
        }
    }
}
