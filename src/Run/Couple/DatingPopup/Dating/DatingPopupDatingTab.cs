/*
 * The dating tab of the dating popup. Show opens the scene view, binds the affinity display to the
 * single villager and the profile villager, and opens the ask panel. It then subscribes to
 * scene-change and playback-complete events so the Tindra animation follows the dating scenes.
 * Hide and OnDestroy both remove those subscriptions, each guarded by a singleton existence check.
 */
using Framework;
using Kingdom.Run.Couple.DatingPopup.DatingScene;
using Kingdom.Run.Couple.DatingScene;
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Resource.Display.ResourceDisplays;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Slot;
using TPLib;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Couple.DatingPopup.Dating
{
    public class DatingPopupDatingTab : DatingPopupTab
    {
        #region private attributes
        [SerializeField] private DatingPopupScene datingScene;
        [SerializeField] private CoupleAffinityDisplay coupleAffinityDisplay;
        [SerializeField] private DatingPopupAskTindraPanel askTindraPanel;
        [SerializeField] private DatingPopupTindraAnimation tindraAnimation;

        [SerializeField] private Image imageBackground;
        [SerializeField] private Sprite[] textureBackground;
        #endregion

        #region public methods
        public override void Hide()
        {
            base.Hide();
            datingScene.Hide();
            tindraAnimation.Hide();
            askTindraPanel.Hide();

            // Each unsubscription is guarded because either singleton may already be gone when the
            // tab closes. Removing a handler that was never added does nothing.
            if (TownManager.Exist())
            {
                TownManager.Instance.DatingOwner.DatingSpace.DatingScenesPlayer.OnSceneChanged -= DatingStepChanged;
            }
            if (DatingScenesPlayer.Exist())
            {
                DatingScenesPlayer.Instance.OnPlayingScenesComplete -= DatingStepFinished;
            }
        }

        public override void Show()
        {
            base.Show();
            datingScene.Show();
            // Without a dating space the affinity display keeps its previous couple.
            if (DatingSpace.Exist())
            {
                coupleAffinityDisplay.ChangeCouple(DatingSpace.Instance.SingleVillagerSlot.Villager, DatingSpace.Instance.DatingProfileVillagerSlot.Villager);
                coupleAffinityDisplay.Refresh();
            }
            askTindraPanel.Show();

            // Show does not check TownManager or DatingScenesPlayer before subscribing, so both
            // must exist when the tab opens.
            TownManager.Instance.DatingOwner.DatingSpace.DatingScenesPlayer.OnSceneChanged += DatingStepChanged;
            DatingScenesPlayer.Instance.OnPlayingScenesComplete += DatingStepFinished;
            // Called once right away so the animation matches the scene already playing, not only
            // later changes.
            DatingStepChanged();
        }
        
        private void DatingStepChanged()
        {
            // Scene indexes 0 to 2 map to the three dating animations. Any other index leaves the
            // current animation playing.
            switch (TownManager.Instance.DatingOwner.DatingSpace.DatingScenesPlayer.CurrentSceneIndex)
            {
                case 0:
                    tindraAnimation.Show("Dating1");
                    break;
                case 1:
                    tindraAnimation.Show("Dating2");
                    break;
                case 2:
                    tindraAnimation.Show("Dating3");
                    break;
            }
        }
        
        /// <summary>
        /// When all scenes finish, the animation returns to Idle.
        /// </summary>
        private void DatingStepFinished()
        {
            tindraAnimation.Show("Idle");
        }

        /// <summary>
        /// Repeats Hide's unsubscriptions so a destroyed tab is not kept as an event target.
        /// </summary>
        public void OnDestroy()
        {
            if (TownManager.Exist())
            {
                TownManager.Instance.DatingOwner.DatingSpace.DatingScenesPlayer.OnSceneChanged -= DatingStepChanged;
            }
            if (DatingScenesPlayer.Exist())
            {
                DatingScenesPlayer.Instance.OnPlayingScenesComplete -= DatingStepFinished;
            }
        }
        #endregion

    }
}
