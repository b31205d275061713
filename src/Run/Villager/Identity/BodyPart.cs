/*
 * Drives one visual part of a villager's body: it tints sprites from the villager's colour
 * palettes, swaps some renderers between the alive and dead material, and switches the part's
 * animator and sprite skins on or off. Refresh runs each time the physical identity is given or
 * needs redrawing, and it moves the OnDied subscription from the old villager to the new one.
 * Start gathers the SpriteSkin components and follows the global skin toggle on VillagersOwner,
 * and OnDestroy removes both subscriptions. AgeStepParent must be set before Refresh, since the
 * palette lookup uses its id.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using Kingdom.Run.Villager.Identity.Portrait;
using Kingdom.Run.Villager.Trait;
using Kingdom.Run.Villager.Class;
using Sirenix.Utilities;

namespace Kingdom.Run.Villager.Identity
{
    public class BodyPart : SerializedMonoBehaviour
    {
        /// <summary>
        /// Keyed by palette key, then by colour index within that palette, then the renderers that
        /// take that colour.
        /// </summary>
        [SerializeField]
        private Dictionary<string, Dictionary<int, SpriteRenderer[]>> spriteToColor;
        [SerializeField]
        private SpriteRenderer[] renderersToGray;
        [SerializeField]
        private Material materialAlive;
        [SerializeField]
        private Material materialDead;
        [SerializeField]
        private Animator partAnimator;
        [SerializeField]
        private Trait.Trait[] traits;
        [SerializeField]
        private Class.Class specificClass;

        /// <summary>
        /// Filled in Start; until then ChangeSkinsEnable returns without doing anything.
        /// </summary>
        private UnityEngine.U2D.Animation.SpriteSkin[] skins;

        public AgeStepParent AgeStepParent
        {
            get;
            set;
        }

        public PhysicalIdentity PhysicalIdentity { get; private set; }
        public Trait.Trait[] Traits => traits;
        public Class.Class SpecificClass => specificClass;

        public void Refresh(PhysicalIdentity newPhysicalIdentity)
        {
            if (spriteToColor != null && spriteToColor.Count > 0)
            {
                foreach (var paletteKey in spriteToColor.Keys)
                {
                    ColorPalette colorPalette = newPhysicalIdentity.PortraitIdentity.GetColorPalette(AgeStepParent.AgeStepId, paletteKey);
                    if (spriteToColor[paletteKey] != null && spriteToColor[paletteKey].Count > 0)
                    {
                        foreach (var key in spriteToColor[paletteKey].Keys)
                        {
                            for (int i = 0; i < spriteToColor[paletteKey][key].Length; i++)
                            {
                                if (spriteToColor[paletteKey][key][i] != null)
                                {
                                    // A colour index past the end of the palette falls back to the
                                    // first colour; with a 3-colour palette, index 5 uses colour
                                    // 0.
                                    spriteToColor[paletteKey][key][i].color = colorPalette.Colors[key >= colorPalette.Colors.Length ? 0 : key];
                                }
                            }
                        }
                    }
                }
            }

            if (renderersToGray != null)
            {
                for (int i = 0; i < renderersToGray.Length; i++)
                {
                    renderersToGray[i].sharedMaterial = newPhysicalIdentity.PhysicalAging.IsDead ? materialDead : materialAlive;
                }
            }

            // Colours and materials are redone on every call, but the death subscription and the
            // animator state change only when a different identity is passed.
            if (newPhysicalIdentity == PhysicalIdentity)
            {
                return;
            }

            if (PhysicalIdentity != null)
            {
                PhysicalIdentity.Identity.Villager.OnDied -= StopAnimation;
            }

            if (newPhysicalIdentity != null)
            {
                // A villager that is already dead when assigned will not raise OnDied again, so
                // the animator state is set here directly.
                EnableAnimations(!newPhysicalIdentity.Identity.Villager.IsDead);

                newPhysicalIdentity.Identity.Villager.OnDied += StopAnimation;
            }

            PhysicalIdentity = newPhysicalIdentity;
        }

        private void EnableAnimations(bool enable)
        {
            // Parts with no animator are skipped, and the enabled flag is written only when it
            // changes.
            if (partAnimator == null || enable == partAnimator.enabled)
            {
                return;
            }

            partAnimator.enabled = enable;
        }

        private void Start()
        {
            skins = GetComponentsInChildren<UnityEngine.U2D.Animation.SpriteSkin>();

            ChangeSkinsEnable();

            VillagersOwner.OnDisableSkinsChanged += ChangeSkinsEnable;
        }

        private void OnDestroy()
        {
            if (PhysicalIdentity != null)
            {
                PhysicalIdentity.Identity.Villager.OnDied -= StopAnimation;
            }

            VillagersOwner.OnDisableSkinsChanged -= ChangeSkinsEnable;
        }

        private void ChangeSkinsEnable()
        {
            if (skins == null)
            {
                return;
            }
            skins.ForEach((skin) =>
            {
                skin.enabled = !VillagersOwner.SkinDisabled;
            });
            // Animations run only while skins are on, an identity is set and that villager is
            // alive.
            EnableAnimations(!VillagersOwner.SkinDisabled && PhysicalIdentity != null && !PhysicalIdentity.Identity.Villager.IsDead);
        }

        private void StopAnimation()
        {
            EnableAnimations(false);
        }
    }
}
