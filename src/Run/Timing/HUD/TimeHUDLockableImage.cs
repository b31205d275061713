/*
 * Swaps the sprite of a set of images when TimeManager's lock state changes: the locked sprite
 * while locked, the default sprite otherwise. The setters are virtual so subclasses can pick other
 * sprites, and each setter skips the change when its sprite is unassigned. Sprites change only on
 * a lock event, since Start subscribes without refreshing.
 */
using UnityEngine;
using UnityEngine.UI;
using TPLib;

namespace Kingdom.Run.Timing.HUD
{
    public class TimeHUDLockableImage : MonoBehaviour
    {
        #region MEMBERS

        [SerializeField] private Image[] lockableImages;
        [SerializeField] private Sprite defaultSprite;
        [SerializeField] private Sprite lockedSprite;

        #endregion

        #region PROPERTIES

        public Image[] LockableImages => lockableImages;

        #endregion

        #region METHODS

        protected void ChangeLockableImagesSprites(Sprite newSprite)
        {
            // A null or empty array leaves nothing to change; otherwise every listed image gets
            // the same sprite.
            if (lockableImages != null && lockableImages.Length > 0)
            {
                for (int i = 0; i < lockableImages.Length; ++i)
                {
                    lockableImages[i].sprite = newSprite;
                }
            }
        }

        protected void OnDestroy()
        {
            // Removes the handler only while TimeManager still exists.
            if (TPSingleton<TimeManager>.Exist() == true)
            {
                TPSingleton<TimeManager>.Instance.OnIsLockedChanged -= RefreshImage;
            }
        }

        protected virtual void SetLockedSprite()
        {
            if (lockedSprite != null)
            {
                ChangeLockableImagesSprites(lockedSprite);
            }
        }

        protected virtual void SetUnlockedSprite()
        {
            if (defaultSprite != null)
            {
                ChangeLockableImagesSprites(defaultSprite);
            }
        }

        protected void Start()
        {
            TPSingleton<TimeManager>.Instance.OnIsLockedChanged += RefreshImage;
        }

        private void RefreshImage()
        {
            if (TPSingleton<TimeManager>.Instance.IsLocked == true)
            {
                SetLockedSprite();
                return;
            }

            SetUnlockedSprite();
        }

        #endregion
    }
}
