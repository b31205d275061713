/*
 * Shows one town building in the world and keeps its look in step with the matching Building
 * model. Init looks that model up in the town's building owner by the serialized template's id. It
 * then subscribes to slot, lock, student-slot and cost-resource events, all of which lead to
 * RefreshOnSlotChanged, which recolors the name, adjusts the gauge background and swaps slot
 * icons; OnDestroy removes the same handlers. The model's OnBuildingConstruction event either
 * plays a timed coroutine (camera block and zoom, construction animators, punch scale) or goes
 * straight to the built state through ForceBuild. Clicks open the building's popup only once it is
 * built and no UI element or popup is in the way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Kingdom.Application.Generic;
using Kingdom.Application.Generic.WorldClickable;
using Kingdom.Application.Localisation;
using Kingdom.Run.Building.BuildingPassive;
using Kingdom.Run.Building.Display;
using Kingdom.Run.Resource;
using Kingdom.Run.Resource.Display;
using Kingdom.Run.Resource.Display.ResourceDisplays;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.Trait.Display.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kingdom.Run.Building.BuildingWorld {
    /// <summary>
    /// The serialized refBuilding is only a template, used for its id and for the illegal check;
    /// all live state is read from LinkedBuilding, which stays null until Init runs, so members
    /// that read it throw if called before Init.
    /// </summary>
    public class BuildingWorld : WorldClickable {
        [SerializeField] private Building         refBuilding;
        [SerializeField] private BuildingNameDisplay buildingName;
        [SerializeField] private BuildingAnimationSettings buildingAnimationSettings;
        
        /// <summary>
        /// Optional. When set, it anchors BuildingPosition and is the target of the punch-scale
        /// tween; otherwise the scale tween is skipped and the object's own transform gives the
        /// position.
        /// </summary>
        [SerializeField] protected Transform constructionPositionTarget;
        /// <summary>
        /// Shown only during the construction sequence; when this array is empty, the build
        /// coroutine goes straight to ForceBuild.
        /// </summary>
        [SerializeField] private Animator[] constructionAnimators;

        [SerializeField] private RectTransform workerGaugesParent;
        [SerializeField] private GameObject workerGaugesParentBg;
        [SerializeField] private BuildingWorldWorkerGauge workerGaugesPrefab;
        /// <summary>
        /// CheckEnoughGauges grows this list at run time so there is at least one gauge per
        /// building slot; gauges are matched to slots by index.
        /// </summary>
        [SerializeField] private List<BuildingWorldWorkerGauge> workerGauges;
        
        /// <summary>
        /// Bottom padding of workGaugesParentLayout when an illegal building has no unlocked slot,
        /// versus when at least one slot is open; see UpdateGaugeBg.
        /// </summary>
        [SerializeField] private int paddingWithoutGauge = 22;
        [SerializeField] private int paddingWithGauge = -4;
        [SerializeField] private VerticalLayoutGroup workGaugesParentLayout;

        [SerializeField] private BuildingWorldAffectAllStat affectAllStat;

        [SerializeField] private GameObject[] gameObjectsToShow;
        [SerializeField] private GameObject[] gameObjectsToHide;

        [SerializeField] private ABuildingWarningDisplay buildingWarningDisplay;

        [SerializeField] private EncounterSpawnHolder encounterSpawnHolder;

        /// <summary>
        /// Parallel arrays indexed like LinkedBuilding.BuildingSlots; both must hold at least one
        /// entry per slot, or UpdateSlotIcons indexes past their end.
        /// </summary>
        [SerializeField] private GameObject[] slotIcons;
        [SerializeField] private Image[] slotIconImages;
        [SerializeField] private Sprite occupiedSlotIcon;
        [SerializeField] private Sprite emptySlotIcon;

        /// <summary>
        /// Name color when nothing needs attention, and when MustShowNotif reports a missing
        /// worker, resource or mentor.
        /// </summary>
        [SerializeField] private Color initBuildingName = Color.white;
        [SerializeField] private Color warningBuildingName = Color.white;

        /// <summary>
        /// buildAnimCoroutine holds the running construction sequence, and isAnimCoroutineRunning
        /// marks it as past its start, so StopBuildAnimation knows whether there is camera and
        /// animator state to unwind.
        /// </summary>
        protected Coroutine  buildAnimCoroutine;
        protected bool       isAnimCoroutineRunning;
        /// <summary>
        /// Punch-scale tween on constructionPositionTarget, kept so it can be completed early.
        /// </summary>
        protected Tween      tweenBuilding;
        
        #region Getter

        public Vector3 BuildingPosition => (constructionPositionTarget ?? transform).position;

        public Building LinkedBuilding { get; protected set; }
        public Building RefBuilding => refBuilding;

        public EncounterSpawnHolder EncounterSpawnHolder => encounterSpawnHolder;

        public BuildingAnimationSettings BuildingAnimationSettings => buildingAnimationSettings;

        /// <summary>
        /// Clicks and hovers both require the building to be built, the pointer not to be over a UI
        /// element and no popup to be open.
        /// </summary>
        protected override bool CanClick =>
            LinkedBuilding.IsBuilt
            && !EventSystem.current.IsPointerOverGameObject()
            && Application.Generic.Popup.Popup.OpenedPopup.Count == 0;
        
        protected override bool CanHover =>
            LinkedBuilding.IsBuilt
            && !EventSystem.current.IsPointerOverGameObject()
            && Application.Generic.Popup.Popup.OpenedPopup.Count == 0;

        #endregion

        #region Monobehaviour Callbacks
        /// <summary>
        /// Must run before anything reads LinkedBuilding. Each subscription added here has a
        /// matching removal in OnDestroy, so any new subscription here needs its removal there too.
        /// </summary>
        public virtual void Init()
        {
            // The live model is found by the template's id; the template itself is never
            // displayed.
            LinkedBuilding = TownManager.Instance.BuildingOwner.GetBuildingById(refBuilding.Id);
            buildingName.LinkedBuilding = LinkedBuilding;
            buildingName.Refresh();
            // Applies the built and unbuilt object sets before any construction event can arrive.
            Display();
            LinkedBuilding.OnBuildingConstruction += StartConstructionAnimation;

            InitWorkerGauges();
            
            if (buildingWarningDisplay != null)
            {
                buildingWarningDisplay.ChangeBuilding(LinkedBuilding);
            }
            
            for (int i = 0; i < LinkedBuilding.BuildingSlots.Length; i++)
            {
                LinkedBuilding.BuildingSlots[i].OnSlotChanged += RefreshOnSlotChanged;
                LinkedBuilding.BuildingSlots[i].OnLockedChanged += RefreshOnSlotChanged;
            }

            // Student slots are only watched for mentoring buildings.
            if (LinkedBuilding.HasMentoring)
            {
                for (int i = 0; i < LinkedBuilding.StudentSlotsGroups.Length; i++)
                {
                    for (int j = 0; j < LinkedBuilding.StudentSlotsGroups[i].StudentSlots.Length; j++)
                    {
                        LinkedBuilding.StudentSlotsGroups[i].StudentSlots[j].OnSlotChanged += RefreshOnSlotChanged;
                    }
                }
            }

            if (affectAllStat != null)
            {
                // Takes the first passive effect of type AffectAllStatsPassiveEffect, or null when
                // the building has none, in which case the widget is hidden.
                AffectAllStatsPassiveEffect allStatusEffect = LinkedBuilding.BuildingEffects.PassiveEffects.HasPassiveEffects
                    ? Array.Find(LinkedBuilding.BuildingEffects.PassiveEffects.PassiveEffects,
                                 effect => effect is AffectAllStatsPassiveEffect)
                      as AffectAllStatsPassiveEffect
                    : null;

                affectAllStat.gameObject.SetActive(allStatusEffect != null);

                if (allStatusEffect != null)
                {
                    affectAllStat.ChangeEffect(allStatusEffect);
                    affectAllStat.Refresh();
                }
            }

            // Every resource the building costs is watched, so the name color and icons are
            // recomputed whenever one of those resources changes.
            for (int i = 0; i < LinkedBuilding.ResourceCosts.Costs.Length; i++)
            {
                TownManager.Instance.ResourcesOwner.GetResourceById(LinkedBuilding.ResourceCosts.Costs[i].Resource.Id).OnResourceChanged += RefreshOnSlotChanged;
            }
            
            // Applies the current slot and resource state once, because the events above only fire
            // on later changes.
            RefreshOnSlotChanged();
        }

        /// <summary>
        /// Raised with BuildingPosition whenever the model reports construction, whether the
        /// building is animated or force-built.
        /// </summary>
        public event Action<Vector2> OnConstructionStarted = delegate { };
        
        /// <summary>
        /// Does nothing while a scene is loading. Otherwise StopBuildAnimation first finishes any
        /// sequence in progress and clears buildAnimCoroutine, so a fresh sequence can start.
        /// </summary>
        public virtual void LaunchBuildAnimation()
        {
            if (SceneLoader.Instance.IsLoading)
            {
                return;
            }
            
            StopBuildAnimation();

            if (buildAnimCoroutine == null)
            {
                buildAnimCoroutine = StartCoroutine(LaunchBuildAnimationCoroutine());
            }
        }
        
        public event Action<Vector2> OnUpgradeStarted = delegate { };
        
        /// <summary>
        /// Only announces the upgrade with BuildingPosition; no animation is played here.
        /// </summary>
        public virtual void LaunchUpgradeAnimation()
        {
            OnUpgradeStarted.Invoke(BuildingPosition);
        }

        /// <summary>
        /// Steps in order: block the camera and zoom in, wait StartingPause, show the animators,
        /// wait TimeBuildingApparition, mark the building built and punch-scale it, wait
        /// TimeAnimationDisparition, hide the animators, zoom back to ZoomBase, and unblock the
        /// camera after ZoomOutDuration. With no animators the building is marked built at once and
        /// the camera is left alone.
        /// </summary>
        public virtual IEnumerator LaunchBuildAnimationCoroutine()
        {
            if (constructionAnimators.Length == 0)
            {
                ForceBuild();
                yield break;
            }

            // Set before the first yield so StopBuildAnimation can unwind the camera and animators
            // if the sequence is cut short.
            isAnimCoroutineRunning = true;
            
            TownView.Instance.TownCamera.BlockCamera(true);
            TownView.Instance.TownCamera.ForceZoom(BuildingAnimationSettings.ZoomPower, BuildingAnimationSettings.ZoomInDuration);

            yield return new WaitForSeconds(BuildingAnimationSettings.StartingPause);

            for (int i = 0; i < constructionAnimators.Length; i++)
            {
                constructionAnimators[i].gameObject.SetActive(true);
            }

            yield return new WaitForSeconds(BuildingAnimationSettings.TimeBuildingApparition);

            // The building switches to its built objects here, between showing and hiding the
            // animators.
            ForceBuild();
            
            if (constructionPositionTarget != null)
            {
                LaunchBuildingScaleAnimation();
            }

            yield return new WaitForSeconds(BuildingAnimationSettings.TimeAnimationDisparition);

            for (int i = 0; i < constructionAnimators.Length; i++)
            {
                constructionAnimators[i].gameObject.SetActive(false);
            }

            TownView.Instance.TownCamera.ForceZoom(BuildingAnimationSettings.ZoomBase, BuildingAnimationSettings.ZoomOutDuration);
            
            // The camera stays blocked until the zoom-out has finished.
            yield return new WaitForSeconds(BuildingAnimationSettings.ZoomOutDuration);
            
            TownView.Instance.TownCamera.BlockCamera(false);

            isAnimCoroutineRunning = false;
            buildAnimCoroutine = null;
        }

        /// <summary>
        /// Jumps a running sequence to its end state: animators hidden, building marked built,
        /// scale tween completed, zoom snapped to ZoomBase with zero duration and camera unblocked.
        /// Does nothing if no sequence is past its start.
        /// </summary>
        public virtual void StopBuildAnimation()
        {
            if (isAnimCoroutineRunning)
            {
                if (buildAnimCoroutine != null)
                {
                    StopCoroutine(buildAnimCoroutine);
                }

                for (int i = 0; i < constructionAnimators.Length; i++)
                {
                    constructionAnimators[i].gameObject.SetActive(false);
                }

                ForceBuild();
                
                StopBuildingScaleAnimation();

                TownView.Instance.TownCamera.ForceZoom(BuildingAnimationSettings.ZoomBase, 0f);
                TownView.Instance.TownCamera.BlockCamera(false);
                
                isAnimCoroutineRunning = false;
                buildAnimCoroutine = null;
            }
        }

        /// <summary>
        /// Marks the model built and re-applies the shown and hidden object sets; calling it again
        /// only re-applies the same visibility.
        /// </summary>
        public void ForceBuild()
        {
            LinkedBuilding.IsBuilt = true;
            Display();
        }

        public bool IsBuildingBuilt()
        {
            return LinkedBuilding.IsBuilt;
        }

        /// <summary>
        /// Asks the building owner about the serialized template, not the live LinkedBuilding.
        /// </summary>
        public bool IsBuildingIllegal()
        {
            return TownManager.Instance.BuildingOwner.IsAnIllegalBuilding(refBuilding);
        }

        #endregion

        #region Inputs
        protected override void OnMouseDown()
        {
            // Base handling runs first; the popup opens only if CanClick holds.
            base.OnMouseDown();
            if (CanClick)
                LinkedBuilding.OpenPopup();
        }
        #endregion

        #region Private & Protected Methods
        /// <summary>
        /// A gauge is shown only for an existing slot that has a villager, in a building with
        /// production effects. It is bound to its slot only when production effects exist, and
        /// surplus gauges stay hidden and unbound.
        /// </summary>
        protected virtual void InitWorkerGauges()
        {
            CheckEnoughGauges();

            for (int i = 0; i < workerGauges.Count; i++)
            {
                workerGauges[i].gameObject.SetActive(i < LinkedBuilding.BuildingSlots.Length
                                                     && LinkedBuilding.BuildingSlots[i].Villager != null
                                                     && LinkedBuilding.BuildingEffects.HasProdEffects);
                if (i < LinkedBuilding.BuildingSlots.Length
                    && LinkedBuilding.BuildingEffects.HasProdEffects)
                {
                    workerGauges[i].ChangeBuildingSlot(LinkedBuilding.BuildingSlots[i]);
                }
            }
        }

        /// <summary>
        /// Toggles the two object sets in opposite directions based on IsBuilt; null arrays are
        /// skipped.
        /// </summary>
        protected virtual void Display()
        {
            if (gameObjectsToShow != null)
            {
                for (int i = 0; i < gameObjectsToShow.Length; i++)
                {
                    gameObjectsToShow[i].SetActive(LinkedBuilding.IsBuilt);
                }
            }
            
            if(gameObjectsToHide != null)
            {
                for (int i = 0; i < gameObjectsToHide.Length; i++)
                {
                    gameObjectsToHide[i].SetActive(!LinkedBuilding.IsBuilt);
                }
            }
        }

        /// <summary>
        /// Only adds gauges and never removes them. With 2 gauges and 5 slots it instantiates 3
        /// more under workerGaugesParent; with 6 gauges and 5 slots it leaves the list as it is.
        /// </summary>
        protected virtual void CheckEnoughGauges()
        {
            if (workerGauges.Count >= LinkedBuilding.BuildingSlots.Length)
            {
                return;
            }

            for (int i = workerGauges.Count; i < LinkedBuilding.BuildingSlots.Length; i++)
            {
                workerGauges.Add(Instantiate(workerGaugesPrefab, workerGaugesParent));
            }
        }

        /// <summary>
        /// The punch amount comes from the settings. A negative x scale marks a mirrored object, so
        /// the x punch is negated to keep it pushing away from zero; for ScalePower (0.2, 0.2, 0)
        /// and localScale.x = -1, the punch becomes (-0.2, 0.2, 0).
        /// </summary>
        protected virtual void LaunchBuildingScaleAnimation()
        {
            Vector3 finalPunch = BuildingAnimationSettings.ScalePower;

            if (constructionPositionTarget.localScale.x < 0)
            {
                finalPunch.x *= -1;
            }

            tweenBuilding = constructionPositionTarget
                           .DOPunchScale(finalPunch,
                                         BuildingAnimationSettings.ScaleDuration,
                                         BuildingAnimationSettings.ScaleVibrato,
                                         BuildingAnimationSettings.ScaleElasticity)
                           .SetEase(Ease.OutQuad);
        }

        /// <summary>
        /// Removes every handler that Init added; the null checks and TownManager.Exist let it run
        /// when Init never ran or the town is already being torn down.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (LinkedBuilding != null)
            {
                LinkedBuilding.OnBuildingConstruction -= StartConstructionAnimation;

                if (LinkedBuilding.BuildingSlots != null)
                {
                    for (int i = 0; i < LinkedBuilding.BuildingSlots.Length; i++)
                    {
                        LinkedBuilding.BuildingSlots[i].OnSlotChanged -= RefreshOnSlotChanged;
                        LinkedBuilding.BuildingSlots[i].OnLockedChanged -= RefreshOnSlotChanged;
                    }
                }

                if (LinkedBuilding.HasMentoring && LinkedBuilding.StudentSlotsGroups != null)
                {
                    for (int i = 0; i < LinkedBuilding.StudentSlotsGroups.Length; i++)
                    {
                        for (int j = 0; j < LinkedBuilding.StudentSlotsGroups[i].StudentSlots.Length; j++)
                        {
                            LinkedBuilding.StudentSlotsGroups[i].StudentSlots[j].OnSlotChanged -= RefreshOnSlotChanged;
                        }
                    }
                }

                if (TownManager.Exist() && TownManager.Instance.ResourcesOwner != null
                                        && LinkedBuilding.ResourceCosts != null
                                        && LinkedBuilding.ResourceCosts.Costs != null)
                {
                    for (int i = 0; i < LinkedBuilding.ResourceCosts.Costs.Length; i++)
                    {
                        TownManager.Instance.ResourcesOwner
                                   .GetResourceById(LinkedBuilding.ResourceCosts.Costs[i].Resource.Id)
                                   .OnResourceChanged -= RefreshOnSlotChanged;
                    }
                }
            }
        }

        protected virtual void StopBuildingScaleAnimation()
        {
            if(tweenBuilding != null)
            {
                // Kill(true) completes the tween before killing it, so the object ends at its
                // final scale rather than mid-punch.
                tweenBuilding.Kill(true);
                tweenBuilding = null;
            }
        }

        /// <summary>
        /// Handler for the model's construction event: announces the position, then animates unless
        /// the model was force-built, in which case it goes straight to the built state.
        /// </summary>
        protected virtual void StartConstructionAnimation()
        {
            OnConstructionStarted(BuildingPosition);
            
            if (!LinkedBuilding.HasBeenForceBuilt)
            {
                LaunchBuildAnimation();
            }
            else
            {
                ForceBuild();
            }
        }

        private void ChangeBuildingNameColor()
        {
            buildingName.ChangeColor(MustShowNotif() ? warningBuildingName : initBuildingName);
        }

        /// <summary>
        /// True when any of the three model checks flags a problem; false when no model is linked.
        /// </summary>
        private bool MustShowNotif()
        {
            return LinkedBuilding != null
                   && (LinkedBuilding.HasNoWorker()
                       || LinkedBuilding.HasNotEnoughResources()
                       || LinkedBuilding.HasMissingMentor());
        }

        /// <summary>
        /// Common target of every slot, lock, student-slot and resource event subscribed in Init.
        /// </summary>
        private void RefreshOnSlotChanged()
        {
            ChangeBuildingNameColor();

            UpdateGaugeBg();
            UpdateSlotIcons();
        }
        
        private void UpdateGaugeBg()
        {
            // Only built illegal buildings adjust the gauge background; other buildings keep their
            // layout as serialized.
            if (LinkedBuilding.IsBuilt
                && LinkedBuilding is IllegalBuilding)
            {
                // A new RectOffset is assigned back through the padding property, rather than
                // editing the existing offset's fields, so the layout group's setter sees the
                // change.
                RectOffset newPadding = new RectOffset(workGaugesParentLayout.padding.left,
                                                       workGaugesParentLayout.padding.right,
                                                       workGaugesParentLayout.padding.top,
                                                       workGaugesParentLayout.padding.bottom);
                
                bool hasBuildingSlot = false;
                    
                for (int i = 0; i < LinkedBuilding.BuildingSlots.Length; i++)
                {
                    if (!LinkedBuilding.BuildingSlots[i].IsLocked)
                    {
                        hasBuildingSlot = true;
                        break;
                    }
                }

                // With no unlocked slot: shrink to paddingWithoutGauge, hide the background and
                // force the plain name color, even if a warning would apply.
                if (!hasBuildingSlot)
                {
                    newPadding.bottom = paddingWithoutGauge;
                    workerGaugesParentBg.SetActive(false);
                    buildingName.ChangeColor(initBuildingName);
                }
                else
                {
                    // Otherwise use paddingWithGauge and recompute the warning color.
                    newPadding.bottom = paddingWithGauge;
                    workerGaugesParentBg.SetActive(true);
                    ChangeBuildingNameColor();
                }
                    
                workGaugesParentLayout.padding = newPadding;
            }
        }

        private void UpdateSlotIcons()
        {
            for (int i = 0; i < LinkedBuilding.BuildingSlots.Length; i++)
            {
                BuildingSlot slot = LinkedBuilding.BuildingSlots[i];

                // Locked slots hide their icon; open slots show emptySlotIcon or occupiedSlotIcon,
                // depending on whether a villager is assigned.
                if (slot.IsLocked)
                {
                    slotIcons[i].SetActive(false);
                }
                else
                {
                    slotIcons[i].SetActive(true);
                    slotIconImages[i].sprite = slot.Villager == null ? emptySlotIcon : occupiedSlotIcon;
                }
            }
        }

        #endregion
    }
}
