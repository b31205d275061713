/*
 * Controls the objectives popup and its entrance animation. Open resets the canvas groups and the
 * three decorative transforms to their starting state, then builds a DOTween sequence that slides
 * them into place. ApparitionAnimFinished fades the content back in. Refresh passes through to the
 * objectives and prestige panels, and the popup refuses to open while certain other popups are
 * showing.
 */
using DG.Tweening;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Popup;
using TPLib;
using TPLib.Localization.Fonts;
using UnityEngine;

namespace Kingdom.Run.Objective.ObjectivePopup
{
    public class ObjectivePopup : Popup
    {
        public static class Constants
        {
            public const string AnimationBackground = "Animation Background";
            public const string AnimationBackgroundIdle = "Idle";
        }
        
        // Components
        [SerializeField] private ObjectivePopupObjectivesPanel objectivesPanel;
        [SerializeField] private ObjectivePopupPrestigePanel prestigePanel;
        
        [SerializeField] private CanvasGroup[] canvasGroups;
        [SerializeField] private Animator backgroundAnimator;

        [SerializeField] private Transform transTrumpets = default;
        [SerializeField] private Transform transDiamonds = default;
        [SerializeField] private Transform transBottomScore = default;
        [SerializeField] private SimpleFontLocalizedParent simpleFontLocalizedParent;
        
        [SerializeField] private float tweenDelay = .75f;
        [SerializeField] private float trumpetBaseY = -457;
        [SerializeField] private float trumpetFinalY = -89;
        [SerializeField] private float trumpetSpeed = 0.5f;
        [SerializeField] private float diamondsBaseY = -370;
        [SerializeField] private float diamondsFinalY = 68;
        [SerializeField] private float diamondsSpeed = 0.5f;
        [SerializeField] private float bottomScoreBaseY = -450;
        [SerializeField] private float bottomScoreFinalY = 58;
        [SerializeField] private float bottomScoreSpeed = 1;
        [SerializeField] private float canvasGroupFadeSpeed = 0.5f;
        
        private Sequence sequence;

        public ObjectivePopupObjectivesPanel ObjectivesPanel => objectivesPanel;
        
        public override bool CanOpenPopup()
        {
            // Opening is blocked while the construction, event, victory or dating popup is open,
            // on top of the base class rules.
            return base.CanOpenPopup() &&
                   !TPSingleton<UILinker>.Instance.ConstructionPopup.CurrentOpened &&
                   !TPSingleton<UILinker>.Instance.EventPopup.CurrentOpened &&
                   !TPSingleton<UILinker>.Instance.VictoryPopup.CurrentOpened &&
                   !TPSingleton<UILinker>.Instance.DatingPopup.CurrentOpened;
        }
        
        #region Core
        public override void Refresh()
        {
            objectivesPanel.Refresh();
            objectivesPanel.RepositionScrollBarTop();
            prestigePanel.Refresh();
        }

        public override void Open()
        {
            if (!CanOpenPopup())
            {
                return;
            }

            base.Open();
            
            // Content starts fully transparent and only becomes visible once
            // ApparitionAnimFinished fades it in.
            for (int i = 0; i < canvasGroups.Length; i++)
            {
                canvasGroups[i].alpha = 0;
            }

            backgroundAnimator.Play(Constants.AnimationBackground);

            // Kills any sequence from an earlier opening without completing it, so its tweens stop
            // where they are before the positions are reset below.
            sequence?.Kill(false);
            
            // Resets the Y positions so every opening replays the slide from the same start,
            // whatever state a previous opening left them in.
            transTrumpets.localPosition = new Vector3(transTrumpets.localPosition.x, trumpetBaseY, transTrumpets.localPosition.z);
            transDiamonds.localPosition = new Vector3(transDiamonds.localPosition.x, diamondsBaseY, transDiamonds.localPosition.z);
            transBottomScore.localPosition = new Vector3(transBottomScore.localPosition.x, bottomScoreBaseY, transBottomScore.localPosition.z);
            
            sequence = DOTween.Sequence();
            
            // With the defaults, there is a 0.75 s wait. Then the trumpets (0.5 s), diamonds (0.5
            // s) and bottom score (1 s) start together, because Join runs each tween alongside the
            // previous Append. The sequence finishes at 0.75 + 1 = 1.75 s.
            sequence.AppendInterval(tweenDelay);
            
            sequence.Append(transTrumpets.DOLocalMoveY(trumpetFinalY, trumpetSpeed));
            sequence.Join(transDiamonds.DOLocalMoveY(diamondsFinalY, diamondsSpeed));
            sequence.Join(transBottomScore.DOLocalMoveY(bottomScoreFinalY, bottomScoreSpeed));
            
            simpleFontLocalizedParent?.RefreshChildren();
        }
        
        public virtual void Close()
        {
            if (!CanClosePopup())
            {
                return;
            }

            base.Close();
            
            // Stops the entrance sequence if the popup closes mid-animation.
            sequence?.Kill();
        }
        #endregion
        
        /// <summary>
        /// Switches the background to its idle state and fades each canvas group hidden by Open
        /// back to full opacity.
        /// </summary>
        public void ApparitionAnimFinished()
        {
            backgroundAnimator.Play(Constants.AnimationBackgroundIdle);

            for (int i = 0; i < canvasGroups.Length; i++)
            {
                canvasGroups[i].DOFade(1, canvasGroupFadeSpeed);
            }
        }
    }
}
