/*
 * Counts artwork unlocks reported by MetaUnlock.OnArtworkUnlocked and is met once the count
 * reaches the configured target. Each event adds one, logs progress and re-evaluates. The count
 * and the met flag go through Serialize and Deserialize, so progress survives a save.
 */
using Framework.Save;
using Kingdom.Application.MetaUnlock;
using Newtonsoft.Json;
using TPLib.Log;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    /// <summary>
    /// This <see cref="ObjectiveCondition"/> checks every <see cref="Application.MetaUnlock.MetaUnlock">MetaUnlock</see> for a
    /// certain amount of <see cref="Artwork">Artwork</see> unlocked.
    /// </summary>
    public class UnlockMetaArtworkCondition : ObjectiveCondition, ISerializable
    {
        [UnityEngine.SerializeField]
        private int amountOfArtworksTargetted = default;

        /// <summary>
        /// Counts events received, one per OnArtworkUnlocked call, rather than artworks looked up
        /// from MetaUnlock.
        /// </summary>
        private int currentAmount = 0;

        public override bool CanUpdateCondition => true;

        protected override bool CheckConditionMet()
        {
            // With a target of 5, the fifth event makes 5 >= 5 true.
            return this.currentAmount >= this.amountOfArtworksTargetted;
        }


        public override void Init()
        {
            // Init only clears the met flag and leaves currentAmount as it is, so a value set by
            // Deserialize is not reset here.
            this.IsConditionMet = false;
        }

        protected override void RegisterEvents()
        {
            MetaUnlock.OnArtworkUnlocked += this.ArtworkUnlocked;
        }

        protected override void UnregisterEvents()
        {
            MetaUnlock.OnArtworkUnlocked -= this.ArtworkUnlocked;
        }

        private void ArtworkUnlocked()
        {
            if (this.IsConditionMet)
                return;

            this.currentAmount++;

            this.LinkedObjective.Owner.Log($"Achievement {this.LinkedObjective.Id} : New Artwork unlocked, progression : {this.currentAmount}/{this.amountOfArtworksTargetted}");

            this.UpdateConditionProgress();
        }

        #region serialized

        public override void Deserialize(ISerializedData serializedData)
        {
            UnlockMetaArtworkConditionSerialized unlockMetaArtworkConditionSerialized = serializedData as UnlockMetaArtworkConditionSerialized;

            // Other data types leave the state unchanged. The counter is only restored while the
            // condition is unmet, since a met condition ignores further events.
            if (unlockMetaArtworkConditionSerialized != null)
            {
                this.IsConditionMet = unlockMetaArtworkConditionSerialized.IsConditionMet;

                if (!this.IsConditionMet)
                    this.currentAmount = unlockMetaArtworkConditionSerialized.SavedAmount;
            }
        }

        public override ISerializedData Serialize()
        {
            return new UnlockMetaArtworkConditionSerialized
            {
                IsConditionMet = this.IsConditionMet,
                SavedAmount = this.currentAmount
            };
        }

        public class UnlockMetaArtworkConditionSerialized : ObjectiveConditionSerialized
        {
            public int SavedAmount { get; set; }
        }

        #endregion
    }
}
