using UnityEngine;

namespace Kingdom.Run.Timing.HUD
{
    /// <summary>
    /// Restores whichever unlocked sprite was showing before the lock, rather than a fixed default
    /// sprite.
    /// </summary>
    public class TimeHUDToggleIconLockableImage : TimeHUDLockableImage
    {
        #region MEMBERS

        private Sprite previousUnlockedSprite;

        #endregion

        #region METHODS

        /// <summary>
        /// Reads only the first image, so all images are assumed to share one sprite. An empty
        /// array would throw here.
        /// </summary>
        protected override void SetLockedSprite()
        {
            // We remember the previous unlocked sprite in order to get the appropriate 'Is on' sprite.
            // Indeed it's because we don't have a unique sprite but a spriteset.
            previousUnlockedSprite = LockableImages[0].sprite;

            base.SetLockedSprite();
        }

        protected override void SetUnlockedSprite()
        {
            // Before the first lock nothing has been remembered yet, so the default sprite is
            // used.
            if (previousUnlockedSprite != null)
            {
                ChangeLockableImagesSprites(previousUnlockedSprite);
                return;
            }

            base.SetUnlockedSprite();
        }

        #endregion
    }
}
