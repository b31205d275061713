/*
 * Is met once the meta unlock system reports that 100 percent of its content is unlocked. Each
 * artwork-unlock event reads the unlocked ratio afresh from MetaUnlock.Instance, logs it and
 * re-evaluates the condition.
 */
using Kingdom.Application.MetaUnlock;

namespace Kingdom.Run.Objective.ObjectiveCondition
{
    /// <summary>
    /// This <see cref="ObjectiveCondition"/> checks every <see cref="Application.MetaUnlock.MetaUnlock">MetaUnlock</see>
    /// and if all the <see cref="Artwork">artworks</see> have been unlocked.
    /// </summary>
    public class UnlockAllMetaArtworkCondition : ObjectiveCondition
    {
        private int currentRatio = 0;

        public override bool CanUpdateCondition => true;

        public override void Init()
        {
            // Init only clears the met flag and keeps no progress; the ratio is recomputed at the
            // next unlock event.
            this.IsConditionMet = false;
        }

        protected override bool CheckConditionMet()
        {
            // The ratio is a whole percentage, so 99 is not met and 100 is.
            return this.currentRatio >= 100;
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

            this.currentRatio = MetaUnlock.Instance.GetUnlockedMetaRatio();

            this.LinkedObjective.Owner.Log($"Achievement {this.LinkedObjective.Id} : New Meta Artwork unlocked, progression : {this.currentRatio}%");

            this.UpdateConditionProgress();
        }
    }
}
