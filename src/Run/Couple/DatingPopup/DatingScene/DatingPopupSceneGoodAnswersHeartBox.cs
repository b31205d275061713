/*
 * Shows the couple's current affection level as hearts during dating scenes. Each time the player
 * answers, it compares the good answer count from DatingScenesPlayer with the last one it saw.
 * Only when that count changes does it read the potential couple's affection level and animate the
 * matching heart. Start subscribes to the answer and init events, and OnDestroy removes them.
 */
using DG.Tweening;
using Kingdom.Run.Couple.Affection;
using Kingdom.Run.Couple.DatingScene;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup.DatingScene
{
    public class DatingPopupSceneGoodAnswersHeartBox : MonoBehaviour
    {
        public static class Constants
        {
            public const string AnimChange = "AnimChange";
            public const string AnimIdle = "AnimIdle";
        }

        [SerializeField] private GameObject goEmptyHeart;
        /// <summary>
        /// Heart for level n sits at index n - 1. Levels above zero must not exceed the array
        /// length.
        /// </summary>
        [SerializeField] private Animator[] animatorHeart;

        private DatingScenesPlayer DatingScenesPlayer => DatingScenesPlayer.Instance;

        /// <summary>
        /// Reset to 0 by Init, so after re-initialisation the first non-zero count triggers a
        /// refresh.
        /// </summary>
        private int currentGoodAnswersNb;

        private Tween heartPunchTween;

        public bool IsVisible => this.gameObject.activeSelf;

        public void Init()
        {
            this.currentGoodAnswersNb = 0;
        }

        public void CheckGoodAnswersNb(DatingSceneTopicAnswer playerAnswer)
        {
            int goodAnswersNb = DatingScenesPlayer.GetGoodAnswersNb();
            // Equal counts skip the refresh, so answers that do not change the good count leave
            // the hearts untouched.
            if (goodAnswersNb != this.currentGoodAnswersNb)
            {
                this.currentGoodAnswersNb = goodAnswersNb;
                RefreshOnGoodAnswersChanged();
            }
        }

        /// <summary>
        /// Every heart is hidden first, so at most one is active. For example, level 2 shows the
        /// heart at index 1 and plays AnimChange, or AnimIdle when idle is true. Level 0 shows only
        /// the empty heart.
        /// </summary>
        public void LaunchAnimation(int affectionLevel, bool idle)
        {
            for (var i = 0; i < this.animatorHeart.Length; i++)
            {
                this.animatorHeart[i].gameObject.SetActive(false);
            }

            this.goEmptyHeart.SetActive(affectionLevel == 0);

            if (affectionLevel == 0)
            {
                return;
            }
            else
            {
                this.animatorHeart[affectionLevel - 1].gameObject.SetActive(true);
                this.animatorHeart[affectionLevel - 1].Play(idle ? Constants.AnimIdle : Constants.AnimChange);
            }
        }

        protected void RefreshOnGoodAnswersChanged()
        {
            // A missing CoupleAffection counts as affection 0.
            var affectionLevel = CoupleAffection.GetAffectionLevel(DatingSpace.Instance.PotentialCouple.CoupleAffection?.GetAffection() ?? 0);
            LaunchAnimation(affectionLevel, false);
        }

        protected void RemoveDatingScenesPlayerListener()
        {
            if (this.DatingScenesPlayer != null)
            {
                this.DatingScenesPlayer.OnPlayerAnswerSelected -= CheckGoodAnswersNb;
                this.DatingScenesPlayer.OnInitComplete -= this.Init;
            }
        }

        protected void OnDestroy()
        {
            RemoveDatingScenesPlayerListener();
        }

        protected void Start()
        {
            if (this.DatingScenesPlayer != null)
            {
                this.DatingScenesPlayer.OnPlayerAnswerSelected += CheckGoodAnswersNb;
                this.DatingScenesPlayer.OnInitComplete += this.Init;
            }
        }
    }
}
