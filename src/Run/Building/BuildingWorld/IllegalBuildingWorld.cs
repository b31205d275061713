/*
 * Building world for illegal buildings. It replaces the build animation with an animator and
 * material-swap sequence, and adds an upgrade animation that plays whenever a slot of the linked
 * building changes its lock state. Both sequences run as coroutines that block and zoom the town
 * camera and share the isAnimCoroutineRunning flag and the buildAnimCoroutine handle with the base
 * class, clearing both when they finish. Nothing starts during scene loading or while another
 * sequence runs, and StopBuildAnimation hides the animators before calling the base stop.
 */
using DG.Tweening;
using Kingdom.Application.Generic;
using Kingdom.Run.Town;
using System.Collections;
using TPLib;
using UnityEngine;

namespace Kingdom.Run.Building.BuildingWorld
{
    public class IllegalBuildingWorld : BuildingWorld
    {
        [SerializeField] protected Animator apparitionIlliciteAnimator;
        [SerializeField] private Animator[] upgradeIlliciteAnimator;

        public override void Init()
        {
            base.Init();

            // OnDestroy removes this subscription again.
            LinkedBuilding.OnSlotLockedChanged += LaunchUpgradeAnimation;
        }

        public override void LaunchBuildAnimation()
        {
            // During scene loading the base build animation is skipped entirely.
            if (TPSingleton<SceneLoader>.Instance.IsLoading) return;
            if (isAnimCoroutineRunning) return;

            base.LaunchBuildAnimation();
        }

        public override void LaunchUpgradeAnimation()
        {
            if (TPSingleton<SceneLoader>.Instance.IsLoading) return;
            // Slot lock changes on a building that is not yet built do not animate.
            if (!LinkedBuilding.IsBuilt) return;

            if (isAnimCoroutineRunning) return;

            base.LaunchUpgradeAnimation();

            StopBuildAnimation();

            // The upgrade coroutine starts only when no handle is stored; the coroutine clears the
            // handle when it completes.
            if (buildAnimCoroutine == null)
                buildAnimCoroutine = StartCoroutine(LaunchUpgradeAnimationCoroutine());
        }

        public override IEnumerator LaunchBuildAnimationCoroutine()
        {
            // Without the apparition animator, the building is built at once and the camera is
            // left untouched.
            if (apparitionIlliciteAnimator == null)
            {
                ForceBuild();
                yield break;
            }

            isAnimCoroutineRunning = true;

            // The camera stays blocked and zoomed in for the whole sequence and is released only
            // after the zoom out has finished.
            TPSingleton<TownView>.Instance.TownCamera.BlockCamera(true);
            TPSingleton<TownView>.Instance.TownCamera.ForceZoom(BuildingAnimationSettings.ZoomPower, BuildingAnimationSettings.ZoomInDuration);
            yield return new WaitForSeconds(BuildingAnimationSettings.StartingPause);

            if (apparitionIlliciteAnimator != null)
            {
                apparitionIlliciteAnimator.gameObject.SetActive(true);
            }

            SpriteRenderer[] renderers = constructionPositionTarget.GetComponentsInChildren<SpriteRenderer>();

            foreach (SpriteRenderer renderer in renderers)
            {
                // Material 0 goes on every sprite under the construction target before the
                // building is built.
                renderer.material = BuildingAnimationSettings.MaterialIllegalAnimation[0];
            }

            yield return new WaitForSeconds(BuildingAnimationSettings.TimeIllegalBuildingApparition);

            // ForceBuild runs between the two material passes; the second pass queries the
            // renderers again so it also reaches sprites that exist after the build.
            ForceBuild();

            yield return new WaitForSeconds(BuildingAnimationSettings.TimeIllegalMaterialSwitchBack);
            renderers = constructionPositionTarget.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer renderer in renderers)
            {
                renderer.material = BuildingAnimationSettings.MaterialIllegalAnimation[1];
            }

            yield return new WaitForSeconds(BuildingAnimationSettings.TimeIllegalAnimationDisparition);

            if (apparitionIlliciteAnimator != null)
            {
                apparitionIlliciteAnimator.gameObject.SetActive(false);
            }

            TPSingleton<TownView>.Instance.TownCamera.ForceZoom(BuildingAnimationSettings.ZoomBase, BuildingAnimationSettings.ZoomOutDuration);
            // With the asset's default values, the sequence lasts 0.5 + 0.5 + 0.1 + 1 + 1 = 3.1
            // seconds, covering the pause, apparition, switch back, disparition and zoom out.
            yield return new WaitForSeconds(BuildingAnimationSettings.ZoomOutDuration);
            TPSingleton<TownView>.Instance.TownCamera.BlockCamera(false);
            isAnimCoroutineRunning = false;
            buildAnimCoroutine = null;
        }

        public IEnumerator LaunchUpgradeAnimationCoroutine()
        {
            // An empty animator array ends the coroutine at once, with no camera change and no
            // flag set.
            if (upgradeIlliciteAnimator.Length == 0) yield break;

            isAnimCoroutineRunning = true;

            TPSingleton<TownView>.Instance.TownCamera.BlockCamera(true);
            TPSingleton<TownView>.Instance.TownCamera.ForceZoom(BuildingAnimationSettings.ZoomPower, BuildingAnimationSettings.ZoomInDuration);
            yield return new WaitForSeconds(BuildingAnimationSettings.StartingPause);

            for (int i = 0; i < upgradeIlliciteAnimator.Length; i++)
            {
                upgradeIlliciteAnimator[i].gameObject.SetActive(true);
            }
            yield return new WaitForSeconds(BuildingAnimationSettings.TimeIllegalUpgradeApparition);

            if (constructionPositionTarget != null)
            {
                // Infinite yoyo loop that raises the construction target by MoveYIllegalHover and
                // brings it back with in-out easing; it runs until it is killed below.
                tweenBuilding = constructionPositionTarget.DOLocalMoveY(constructionPositionTarget.localPosition.y + BuildingAnimationSettings.MoveYIllegalHover, BuildingAnimationSettings.TimeIllegalHoverLoopDuration).SetLoops(-1, DG.Tweening.LoopType.Yoyo).SetEase(DG.Tweening.Ease.InOutQuad);
            }

            yield return new WaitForSeconds(BuildingAnimationSettings.TimeIllegalUpgradeDisparition);

            for (int i = 0; i < upgradeIlliciteAnimator.Length; i++)
            {
                upgradeIlliciteAnimator[i].gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(BuildingAnimationSettings.TimeIllegalHoverExtendDuration);

            if (tweenBuilding != null)
            {
                // Kill(true) completes the tween before killing it.
                tweenBuilding.Kill(true);
                tweenBuilding = null;
            }

            TPSingleton<TownView>.Instance.TownCamera.ForceZoom(BuildingAnimationSettings.ZoomBase, BuildingAnimationSettings.ZoomOutDuration);
            yield return new WaitForSeconds(BuildingAnimationSettings.ZoomOutDuration);
            TPSingleton<TownView>.Instance.TownCamera.BlockCamera(false);
            isAnimCoroutineRunning = false;
            buildAnimCoroutine = null;
        }

        public override void StopBuildAnimation()
        {
            // The animators are hidden only while a sequence is running, but the base stop runs in
            // every case.
            if (isAnimCoroutineRunning)
            {
                if (apparitionIlliciteAnimator != null)
                {
                    apparitionIlliciteAnimator.gameObject.SetActive(false);
                }

                for (int i = 0; i < upgradeIlliciteAnimator.Length; i++)
                {
                    upgradeIlliciteAnimator[i].gameObject.SetActive(false);
                }
            }
            base.StopBuildAnimation();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The null check lets OnDestroy run even when no building was ever linked.
            if (LinkedBuilding != null)
                LinkedBuilding.OnSlotLockedChanged -= LaunchUpgradeAnimation;
        }
    }
}
