/*
 * Shows one pooled floating bubble over a town anchor that announces a relation or trait change
 * between two villagers. EncounterSpawner calls Init once, then Display, which attaches the bubble
 * to a holder, fills in the portraits, icon and text, and starts a looping bounce. Enter opens the
 * info panel, stops the bounce and pauses any hide timer. Exit collapses the panel and starts or
 * resumes a real-time delayed Hide. Game pause changes flip both tweens through SwitchPause, and
 * the static event fires on every Display and Hide.
 */
using DG.Tweening;
using FMODUnity;
using Kingdom.Run.Timing;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Identity.Portrait;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using TPLib;
using TPLib.Yield;
using UnityEngine;
using UnityEngine.UI;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.Sound;
using Kingdom.Application.Generic.Sound.Parameters;

namespace Kingdom.Run.Town
{
    public class EncounterSpawn : MonoBehaviour
    {
        #region Delegates

        /// <summary>
        /// Starts with an empty handler, so raising it never needs a null check.
        /// </summary>
        public static event Action<EncounterSpawn> OnEncounterSpawnDisplayChanged = (EncounterSpawn a) => { };

        #endregion Delegates



        #region Fields

        /// <summary>
        /// This child takes the bounce moves and scales, while Update scales the root, so zoom
        /// scale and bounce multiply.
        /// </summary>
        [SerializeField]
        private Transform tweener;

        [SerializeField]
        private GameObject infos;

        [SerializeField]
        private Image icon;

        [SerializeField]
        private Image iconHolder;

        /// <summary>
        /// This array and the two position arrays below use index 0 for relation encounters and
        /// index 1 for trait encounters. The Type positions apply while collapsed and the Displayed
        /// positions while the info panel is open.
        /// </summary>
        [SerializeField]
        private Sprite[] spritesIconHolder;

        [SerializeField]
        private Vector3[] positionIconHolderType;

        [SerializeField]
        private Vector3[] positionIconHolderDisplayed;

        [SerializeField]
        private TextMeshProUGUI descriptionText;

        [SerializeField]
        private VillagerPortraitPanel portraitLeft;

        [SerializeField]
        private VillagerPortraitPanel portraitRight;

        [SerializeField]
        private bool isDisplayed;

        [SerializeField]
        private StudioEventEmitter encounterRelationEmitter;
        [SerializeField]
        private StudioEventEmitter encounterTraitEmitter;
        [SerializeField]
        private StudioEventEmitter encounterAppearEmitter;
        [SerializeField]
        private StudioEventEmitter encounterHoverMultipleTime;
        [SerializeField]
        private SoundChangeParameterData encountersFirstHoverParameter;
        [SerializeField]
        private SoundChangeParameterData encountersMutedHoverParameter;

        [SerializeField] [Range(0.01f, 2f)]
        private float waitHasAlreadyHoverDelay = 0.05f;


        /// <summary>
        /// Set once Exit has created the delayed hide, so later exits resume that call instead of
        /// creating another.
        /// </summary>
        private bool hideTweenActive;

        private bool isRelation;

        private Villager.Villager villagerA;

        private Villager.Villager villagerB;

        private EncounterSpawnHolder holder;

        private Sequence sequenceBounce;

        private Tween hideTween;

        private Canvas parentCanvas;

        /// <summary>
        /// Reset by Display and set by WaitHasAlreadyHover, so only the first hover of each display
        /// gets the first-hover sound parameter.
        /// </summary>
        private bool hasAlreadyHover;
        private Coroutine waitHasAlreadyHoverCoroutine;
        #endregion Fields



        #region Properties

        public EncounterSpawnHolder Holder => holder;

        public bool IsDisplayed => isDisplayed;

        #endregion Properties



        #region Methods

        /// <summary>
        /// Starts hidden and follows game pause changes so that running tweens pause with the game;
        /// OnDestroy removes the subscription.
        /// </summary>
        public void Init()
        {
            gameObject.SetActive(false);
            TimeManager.Instance.AvailableSpeedsList.OnPauseChanged += SwitchPause;
        }

        /// <summary>
        /// Returns without showing anything if the holder or either villager is missing, or if the
        /// holder has no canvas.
        /// </summary>
        public void Display(EncounterSpawnHolder holder, Villager.Villager villagerA, Villager.Villager villagerB, string iconName, bool isRelation, string text)
        {
            if (!holder || !villagerA || !villagerB)
                return;

            this.villagerA = villagerA;
            this.villagerB = villagerB;
            this.holder = holder;
            this.isRelation = isRelation;
            parentCanvas = holder.ParentCanvas;

            if (!parentCanvas)
                return;

            // Order 100 is the collapsed layer; Enter raises the canvas to 200 so a hovered bubble
            // draws above the others.
            parentCanvas.sortingOrder = 100;

            transform.parent = holder.transform;
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;

            tweener.localPosition = Vector3.zero;
            tweener.localScale = Vector3.one;
            
            portraitLeft.ChangeVillager(villagerA);
            portraitLeft.Refresh();
            portraitLeft.Hide();

            portraitRight.ChangeVillager(villagerB);
            portraitRight.Refresh();
            portraitRight.Hide();

            iconHolder.sprite = spritesIconHolder[isRelation ? 0 : 1];
            iconHolder.transform.localPosition = positionIconHolderType[isRelation ? 0 : 1];
            iconHolder.SetNativeSize();

            icon.sprite = TownView.Instance.EncounterSpawner.TraitDictionary.GetSpriteById(iconName);

            text = text.Replace("<style=JournalLink>", "");
            descriptionText.text = text;

            gameObject.SetActive(true);

            infos.SetActive(false);
            // Calling Update directly applies the zoom scale now rather than on the next frame.
            Update();

            isDisplayed = true;

            hideTweenActive = false;

            SoundManager.Instance.UISFXPlayer.PlayUISFX(encounterAppearEmitter);
            hasAlreadyHover = false;
            // Kill without completion drops a hide timer left from an earlier display, so it
            // cannot hide this one.
            hideTween?.Kill();
            LaunchAnim();
            OnEncounterSpawnDisplayChanged(this);

        }

        public void Update()
        {
            if (!gameObject.activeSelf)
                return;

            // Scale is the zoom divided by 10, capped. A zoom of 12 gives 1.2, while a zoom of 20
            // gives 2, which is capped to MaxScaleOnMinZoom (1.5 by default).
            transform.localScale = new Vector3(Mathf.Min(TownView.Instance.TownCamera.GetZoom() / 10f, TownView.Instance.EncounterSpawner.MaxScaleOnMinZoom), Mathf.Min(TownView.Instance.TownCamera.GetZoom() / 10f, TownView.Instance.EncounterSpawner.MaxScaleOnMinZoom), 1f);
        }

        /// <summary>
        /// Builds an endless loop: wait TweenPause, rise by TweenJumpY while scaling up, then come
        /// back. With the defaults one loop takes 0.5 + 0.25 + 0.25 = 1 s, and the pause repeats on
        /// every loop. If the game is already paused, SwitchPause pauses the new sequence at once.
        /// </summary>
        public void LaunchAnim()
        {
            sequenceBounce?.Kill();
            sequenceBounce = DOTween.Sequence();
            sequenceBounce.AppendInterval(TownView.Instance.EncounterSpawner.TweenPause);
            sequenceBounce.Append(tweener.DOLocalMoveY(TownView.Instance.EncounterSpawner.TweenJumpY, TownView.Instance.EncounterSpawner.TweenHalfDuration));
            sequenceBounce.Join(tweener.DOScale(Vector3.one * TownView.Instance.EncounterSpawner.TweenScale, TownView.Instance.EncounterSpawner.TweenHalfDuration));
            sequenceBounce.Append(tweener.DOLocalMoveY(0, TownView.Instance.EncounterSpawner.TweenHalfDuration));
            sequenceBounce.Join(tweener.DOScale(Vector3.one, TownView.Instance.EncounterSpawner.TweenHalfDuration));
            sequenceBounce.SetLoops(-1, LoopType.Restart);
            if (TimeManager.Instance.AvailableSpeedsList.IsPaused)
                SwitchPause();
        }

        /// <summary>
        /// Kill(true) completes both tweens, so tweener snaps to its end values before the bubble
        /// is reparented under the spawner and deactivated.
        /// </summary>
        public void Hide()
        {
            hideTween?.Kill(true);
            hideTweenActive = false;
            sequenceBounce?.Kill(true);
            portraitLeft.Hide();
            portraitRight.Hide();

            transform.parent = TownView.Instance.EncounterSpawner.transform;
            transform.localPosition = Vector3.zero;
            parentCanvas.sortingOrder = 100;

            isDisplayed = false;
            gameObject.SetActive(false);

            OnEncounterSpawnDisplayChanged(this);
        }

        /// <summary>
        /// Kills the tweens without completing them, so the pending delayed call never runs Hide
        /// and the bubble stays displayed at its holder, ready for a new Display.
        /// </summary>
        public void CancelForReuse()
        {
            hideTween?.Kill();
            hideTweenActive = false;
            sequenceBounce?.Kill();
            portraitLeft.Hide();
            portraitRight.Hide();
            parentCanvas.sortingOrder = 100;
        }

        /// <summary>
        /// Pauses the hide timer so it cannot elapse while hovered. Exit does not relaunch the
        /// bounce, so it stays stopped until the next Display.
        /// </summary>
        public void Enter()
        {
            if (!isDisplayed)
                return;

            hideTween?.Pause();
            sequenceBounce?.Kill(true);
            portraitLeft.Show();
            portraitRight.Show();
            ResetTween();
            infos.SetActive(true);
            iconHolder.transform.localPosition = positionIconHolderDisplayed[isRelation ? 0 : 1];
            parentCanvas.sortingOrder = 200;
            
            SoundManager.Instance.UISFXPlayer.PlayUISFX(encounterHoverMultipleTime);
            PlayDedicatedSound();
        }

        /// <summary>
        /// The first exit schedules Hide after TimeDisplayed with time scale ignored. Later exits
        /// resume the paused timer, so with 5 s, hovering at 3 s and leaving resumes with 2 s left.
        /// </summary>
        public void Exit()
        {
            if (!isDisplayed)
                return;
            if (!hideTweenActive)
            {
                hideTweenActive = true;
                hideTween = DOVirtual.DelayedCall(TownView.Instance.EncounterSpawner.TimeDisplayed, Hide, true);
            } else if (hideTween != null && !TimeManager.Instance.AvailableSpeedsList.IsPaused)
            {
                hideTween.Play();
            }
            portraitLeft.Hide();
            portraitRight.Hide();

            infos.SetActive(false);
            iconHolder.transform.localPosition = positionIconHolderType[isRelation ? 0 : 1];
            parentCanvas.sortingOrder = 100;
            SoundManager.Instance.UISFXPlayer.StopUISFX(isRelation ? encounterRelationEmitter : encounterTraitEmitter);

            // Leaving before the delay ends cancels the marker, so the next hover still uses the
            // first-hover parameter.
            if (waitHasAlreadyHoverCoroutine != null)
            {
                StopCoroutine(waitHasAlreadyHoverCoroutine);
                waitHasAlreadyHoverCoroutine = null;
            }
        }

        /// <summary>
        /// True only between Enter and Exit; EncounterSpawner never recycles a bubble in this
        /// state.
        /// </summary>
        public bool HasInfoDisplayed()
        {
            return infos.activeSelf;
        }

        public void OpenVillagerPopup()
        {
            UILinker.Instance.VillagerPopup.ChangeVillager(villagerA);
            UILinker.Instance.VillagerPopup.Refresh();
            UILinker.Instance.VillagerPopup.Open();

            UILinker.Instance.VillagerPopup.DisplayPageRelation(villagerA, villagerB);
        }

        private void PlayDedicatedSound()
        {
            SoundManager.Instance.UISFXPlayer.PlayUISFX(isRelation ? encounterRelationEmitter : encounterTraitEmitter, hasAlreadyHover ? encountersMutedHoverParameter : encountersFirstHoverParameter);
            if (!hasAlreadyHover && waitHasAlreadyHoverCoroutine == null)
                waitHasAlreadyHoverCoroutine = StartCoroutine(WaitHasAlreadyHover());
        }
        
        /// <summary>
        /// Flips each existing tween between paused and playing rather than reading the pause flag,
        /// one flip per pause change.
        /// </summary>
        private void SwitchPause()
        {
            if (sequenceBounce != null)
            {
                if (sequenceBounce.IsPlaying())
                    sequenceBounce.Pause();
                else
                    sequenceBounce.Play();
            }

            if (hideTween != null)
            {
                if (hideTween.IsPlaying())
                {
                    hideTween.Pause();
                }
                else
                {
                    hideTween.Play();
                }

            }
        }

        private void ResetTween()
        {
            tweener.localScale = Vector3.one;
            tweener.localPosition = Vector3.zero;
        }

        private void OnDestroy()
        {
            if (TimeManager.Exist())
                TimeManager.Instance.AvailableSpeedsList.OnPauseChanged -= SwitchPause;
        }

        private IEnumerator WaitHasAlreadyHover()
        {
            yield return SharedYields.WaitForSeconds(waitHasAlreadyHoverDelay);
            hasAlreadyHover = true;
            waitHasAlreadyHoverCoroutine = null;
        }
        #endregion Methods
    }
}
