/*
 * Renders one villager's portrait through two cameras, big and small, each into its own render
 * texture. Panels register through AddUseCount and RemoveUseCount, and a count per size keeps each
 * camera on only while at least one panel of that size uses it. When renderer cameras are disabled
 * globally, the cameras stay off and instead render once, two frames later, after each refresh or
 * first registration. Refresh binds an identity, passes it to every age-step parent and activates
 * only the parent matching the villager's current age step, or none when no panel is registered.
 */
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



namespace Kingdom.Run.Villager.Identity.Portrait
{
    public class VillagerPortraitRenderer : SerializedMonoBehaviour
    {
        public static class Constants
        {
            /// <summary>
            /// Used in the GameObject name when no identity is bound.
            /// </summary>
            public const string EmptyPortraitId = "Empty";
            public const string DeadPortraitPrefix = "-Dead- ";
        }

        [SerializeField] private AgeStepParent[] ageStepParents;

        [SerializeField] private UnityEngine.Camera renderCamera;
        [SerializeField] private UnityEngine.Camera smallRenderCamera;

        public Texture RenderedTexture => renderCamera.targetTexture;
        public Texture SmallRenderedTexture => smallRenderCamera.targetTexture;

        public Identity VillagerIdentity { get; private set; }

        /// <summary>
        /// Guards against counting the same panel twice; the two counters split this list by
        /// UseSmallRender.
        /// </summary>
        private List<VillagerPortraitPanel> panelUsingRenderer = new();
        private int bigRenderUsingCount;
        private int smallRenderUsingCount;

        private RenderTexture bigRenderTexture;
        private RenderTexture smallRenderTexture;

        public void AddUseCount(VillagerPortraitPanel panel)
        {
            if (panel == null || panelUsingRenderer.Contains(panel))
            {
                return;
            }

            panelUsingRenderer.Add(panel);

            // The count is read before the increment; only the move from 0 to 1 turns a camera on.
            // For example, a second small panel leaves the small camera as it was.
            int formerUseCount = panel.UseSmallRender ? smallRenderUsingCount : bigRenderUsingCount;

            if (panel.UseSmallRender)
            {
                smallRenderUsingCount++;

                if (formerUseCount == 0)
                {
                    if (!VillagersOwner.CamerasDisabled)
                    {
                        smallRenderCamera.enabled = true;
                    }
                    else if (VillagersOwner.CamerasDisabled)
                    {
                        StartCoroutine(WaitBeforeRender());
                    }
                }
            }
            else
            {
                bigRenderUsingCount++;

                if (formerUseCount == 0)
                {
                    if (!VillagersOwner.CamerasDisabled)
                    {
                        renderCamera.enabled = true;
                    }
                    else if (VillagersOwner.CamerasDisabled)
                    {
                        StartCoroutine(WaitBeforeRender());
                    }
                }
            }

            // Age-step parents are active only while some panel watches; with none, AgeStepId.None
            // is passed.
            RefreshAgeStep(panelUsingRenderer.Count != 0 && VillagerIdentity != null ? VillagerIdentity.PhysicalIdentity.PhysicalAging.CurrentStepId : AgeStepId.None);
        }

        /// <summary>
        /// A null argument keeps the current identity rather than clearing it. forceRefresh rebinds
        /// the same identity, and the unsubscribe before the subscribe keeps the handler from being
        /// added twice.
        /// </summary>
        public void Refresh(Identity newVillagerIdentity = null, bool forceRefresh = false)
        {
            if (newVillagerIdentity != VillagerIdentity || forceRefresh)
            {
                if (VillagerIdentity != null)
                {
                    VillagerIdentity.PhysicalIdentity.PhysicalAging.OnAgeStepChanged -= RefreshAgeStep;
                }

                string newVillagerName = Constants.EmptyPortraitId;

                if (newVillagerIdentity != null)
                {
                    VillagerIdentity = newVillagerIdentity;
                }

                if (VillagerIdentity != null)
                {
                    VillagerIdentity.PhysicalIdentity.PhysicalAging.OnAgeStepChanged += RefreshAgeStep;
                    // Dead villagers get the "-Dead- " prefix, for example "-Dead- " plus the Id
                    // plus " Portrait Renderer".
                    newVillagerName = (VillagerIdentity.Villager.IsDead ? Constants.DeadPortraitPrefix : string.Empty) + VillagerIdentity.Id;
                }

                name = newVillagerName + " Portrait Renderer";
            }

            for (int i = 0; i < ageStepParents.Length; i++)
            {
                ageStepParents[i].Refresh(VillagerIdentity);
            }

            RefreshAgeStep(panelUsingRenderer.Count != 0 && VillagerIdentity != null ? VillagerIdentity.PhysicalIdentity.PhysicalAging.CurrentStepId : AgeStepId.None);

            // With cameras off globally, the new look is captured once by a delayed manual render.
            if (VillagersOwner.CamerasDisabled)
            {
                StartCoroutine(WaitBeforeRender());
            }
        }

        public void RemoveUseCount(VillagerPortraitPanel panel)
        {
            if (panel == null || !panelUsingRenderer.Contains(panel))
            {
                return;
            }

            panelUsingRenderer.Remove(panel);

            // A panel must keep its UseSmallRender value between add and remove, or the wrong
            // counter is decremented.
            if (panel.UseSmallRender)
            {
                smallRenderUsingCount--;

                if (smallRenderUsingCount == 0 && smallRenderCamera != null)
                {
                    smallRenderCamera.enabled = false;
                }
            }
            else
            {
                bigRenderUsingCount--;

                if (bigRenderUsingCount == 0 && renderCamera != null)
                {
                    renderCamera.enabled = false;
                }
            }

            RefreshAgeStep(panelUsingRenderer.Count != 0 && VillagerIdentity != null ? VillagerIdentity.PhysicalIdentity.PhysicalAging.CurrentStepId : AgeStepId.None);
        }

        private void Awake()
        {
            // Make a copy of the render texture to differentiate camera
            bigRenderTexture = new RenderTexture(renderCamera.targetTexture);
            // Each copy takes the settings of the shared asset, so the asset itself is never
            // written to.
            smallRenderTexture = new RenderTexture(smallRenderCamera.targetTexture);
            renderCamera.targetTexture = bigRenderTexture;
            smallRenderCamera.targetTexture = smallRenderTexture;

            // Applies the current global camera setting at once and on every later change.
            ChangeRenderCameras();
            VillagersOwner.OnDisableRendererCamerasChanged += ChangeRenderCameras;
        }

        private void ChangeRenderCameras()
        {
            // A camera is on only when it has users and cameras are not disabled globally.
            renderCamera.enabled = bigRenderUsingCount > 0 && !VillagersOwner.CamerasDisabled;
            smallRenderCamera.enabled = smallRenderUsingCount > 0 && !VillagersOwner.CamerasDisabled;
        }

        private void RefreshAgeStep(AgeStepId newStepId)
        {
            for (int i = 0; i < ageStepParents.Length; i++)
            {
                if (ageStepParents[i] != null)
                {
                    // Exactly the parents whose AgeStepId equals the given step are active; null
                    // entries are skipped.
                    ageStepParents[i].gameObject.SetActive(newStepId == ageStepParents[i].AgeStepId);
                }
            }
        }

        private void OnDestroy()
        {
            VillagersOwner.OnDisableRendererCamerasChanged -= ChangeRenderCameras;

            if (bigRenderTexture != null)
            {
                // The textures were created in Awake and belong to this object, so they are
                // released and destroyed here.
                bigRenderTexture.Release();
                Destroy(bigRenderTexture);
            }

            if (smallRenderTexture != null)
            {
                smallRenderTexture.Release();
                Destroy(smallRenderTexture);
            }
        }

        #region Renders
        private void Render()
        {
            renderCamera.Render();
            smallRenderCamera.Render();
        }

        /// <summary>
        /// Waits for two frame ends so the parts changed in this frame are in place before the
        /// one-off render.
        /// </summary>
        private IEnumerator WaitBeforeRender()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            Render();
        }
        #endregion Renders
    }
}
