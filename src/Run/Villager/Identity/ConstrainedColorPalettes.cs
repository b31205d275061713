/*
 * Chooses and indexes the color palette a villager portrait uses for one slot at one age step,
 * like the body part selection but without class filtering. Palettes are held in
 * availableColorPalettes and in weighted lists keyed by a constraining body part or palette, or in
 * a generic list, according to the base constraint type. GetNewColorPalette takes the list that
 * matches the villager's current constraining choice, may copy a parent's palette, and otherwise
 * draws by weight through ChooseRandomElement. RefreshColorPalettes keeps the weighted lists
 * aligned by position with availableColorPalettes.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Kingdom.Run.Town;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Villager.Identity {
    [CreateAssetMenu(fileName = "Constrained ColorPalettes 01",
        menuName = "Kingdom/Villager/Identity/New ConstrainedColorPalettes", order = 0)]
    public class ConstrainedColorPalettes : ConstrainedPortraitElement {
        /// <summary>
        /// Master list whose positions are the indices stored and read by the index methods, and
        /// the source copied into every refreshed weighted list.
        /// </summary>
        [SerializeField] private ColorPalette[]                  availableColorPalettes;
        /// <summary>
        /// Candidate lists used under a color palette constraint, keyed by the palette in the
        /// constraining slot.
        /// </summary>
        [SerializeField] private Dictionary<ColorPalette, WeightedColorPalette[]> colorPaletteConstraintColorPalettes;
        /// <summary>
        /// Candidate lists used under a body part constraint, keyed by the part in the constraining
        /// slot.
        /// </summary>
        [SerializeField] private Dictionary<BodyPart, WeightedColorPalette[]> bodyPartConstraintColorPalettes;
        /// <summary>
        /// Candidate list used without a constraint, and as the refresh target when the matching
        /// dictionary is null.
        /// </summary>
        [SerializeField] private WeightedColorPalette[]          genericConstraintColorPalettes;

        /// <summary>
        /// Shares the source asset's arrays and dictionaries by reference after copying the base
        /// settings. The argument is expected to be a ConstrainedColorPalettes.
        /// </summary>
        public override void Copy(ConstrainedPortraitElement constrainedToCopy) {
            base.Copy(constrainedToCopy);

            var constrainedColorPalettesToCopy = constrainedToCopy as ConstrainedColorPalettes;
            availableColorPalettes = constrainedColorPalettesToCopy.availableColorPalettes;
            colorPaletteConstraintColorPalettes =
                constrainedColorPalettesToCopy.colorPaletteConstraintColorPalettes;
            bodyPartConstraintColorPalettes = constrainedColorPalettesToCopy.bodyPartConstraintColorPalettes;
            genericConstraintColorPalettes  = constrainedColorPalettesToCopy.genericConstraintColorPalettes;
        }

        /// <summary>
        /// Unlike the body part lookup, an index past the end only logs and returns null; no
        /// replacement is drawn.
        /// </summary>
        public ColorPalette GetColorPalette(int colorPaletteIndex) {
            if (availableColorPalettes == null || colorPaletteIndex >= availableColorPalettes.Length) {
                TownManager.Instance.VillagerOwner.Log(
                    $"Can't find a colorPalette in {Id} at index {colorPaletteIndex}.");
                return null;
            }

            return availableColorPalettes[colorPaletteIndex];
        }

        /// <summary>
        /// Returns -1 when the list is null or the palette is absent. The null-list message reads
        /// colorPalette.name, so a non-null argument is expected.
        /// </summary>
        public int GetColorPaletteIndex(ColorPalette colorPalette) {
            if (availableColorPalettes == null) {
                TownManager.Instance.VillagerOwner.Log(Id + " ColorPalettes does not contain "
                                                           + colorPalette.name + ".");
                return -1;
            }

            return Array.IndexOf(availableColorPalettes, colorPalette);
        }

        /// <summary>
        /// Draws a palette for this slot. AgeStep must be set, and canInherit allows copying a
        /// parent's palette.
        /// </summary>
        public ColorPalette GetNewColorPalette(bool canInherit) {
            WeightedColorPalette[] corespondingColorPalettes = null;

            var                    physicalIdentity = this.AgeStep.PortraitIdentity.PhysicalIdentity;
            if (IsBodyPartConstraint) {
                var constrainingBodyPart = physicalIdentity.PortraitIdentity.GetBodyPart(AgeStep.Id,
                    ConstrainingBodyPart);

                // The constraining slot must already hold a part at this age step, because that
                // part is the key here.
                if (!bodyPartConstraintColorPalettes.ContainsKey(constrainingBodyPart)) {
                    TownManager.Instance.VillagerOwner.LogError(
                        this.name + " does not contain the body part " + constrainingBodyPart.name +
                        " in its constraints.", CLogLevel.LOG, true, true);
                }

                corespondingColorPalettes =
                    bodyPartConstraintColorPalettes[constrainingBodyPart];
            } else if (IsColorPaletteConstraint) {
                var constrainingColorPalette = physicalIdentity.PortraitIdentity.GetColorPalette(
                    AgeStep.Id, ConstrainingColorPalette);
                if (!colorPaletteConstraintColorPalettes.ContainsKey(
                    constrainingColorPalette)) {
                    TownManager.Instance.VillagerOwner.LogError(
                        this.name + " does not contain the color palette " + constrainingColorPalette.name +
                        " in its constraints.", CLogLevel.LOG, true, true);
                }

                corespondingColorPalettes =
                    colorPaletteConstraintColorPalettes[constrainingColorPalette];
            } else {
                corespondingColorPalettes = genericConstraintColorPalettes;
            }

            ColorPalette randomColorPalette = null;
            // An empty candidate list logs a warning and yields null. No broader list is tried.
            if (corespondingColorPalettes.Length == 0) {
                TownManager.Instance.VillagerOwner.LogWarning("Can't find any suitable colorpalette in " +
                                                              this.name + ".");
                return null;
            }

            if (randomColorPalette == null) {
                /* INHERITANCE */
                if (canInherit && physicalIdentity.Identity.Villager.Legacy.Relative.ParentsKnown &&
                    !physicalIdentity.Identity.Villager.Legacy.Relative.HasBeenAdopted) {
                    // Inheritance needs canInherit, known parents and no adoption, and there is no
                    // chance roll. A random boolean makes each parent equally likely to be the
                    // source, whatever the villager's sex, and that parent's palette in this slot
                    // at the same age step is read.
                    randomColorPalette = (Framework.Extensions.RandomBool()
                        ? physicalIdentity.Identity.Villager.Legacy.Relative.ParentOwner
                        : physicalIdentity.Identity.Villager.Legacy.Relative.ParentPartner).Identity.PhysicalIdentity
                                      .PortraitIdentity.GetColorPalette(AgeStep.Id, Id);
                }

                // The inherited palette is kept only if it appears in the candidate list.
                // Otherwise a weighted draw picks one; weights 2 and 2 give each palette half the
                // time.
                if (randomColorPalette == null || Array.Find(corespondingColorPalettes,
                    weightColorPalette => weightColorPalette.ColorPalette == randomColorPalette) == null) {
                    randomColorPalette = (ChooseRandomElement(corespondingColorPalettes) as
                        WeightedColorPalette).ColorPalette;
                }
            }

            return randomColorPalette;
        }

        /// <summary>
        /// The increment runs only when the list is non-null, because of short-circuit evaluation.
        /// With four palettes, index 3 becomes 4 and wraps to 0.
        /// </summary>
        public ColorPalette GetNextColorPalette(int colorPaletteIndex) {
            if (availableColorPalettes == null || ++colorPaletteIndex >= availableColorPalettes.Length) {
                colorPaletteIndex = 0;
            }

            return GetColorPalette(colorPaletteIndex);
        }

        /// <summary>
        /// Realigns only the weighted lists the active constraint type uses with
        /// availableColorPalettes. Keys are copied first so the dictionary can be written while
        /// looping.
        /// </summary>
        private void RefreshColorPalettes() {
            if (availableColorPalettes == null) {
                return;
            }

            if (IsBodyPartConstraint && bodyPartConstraintColorPalettes != null) {
                var bodyPartConstraintColorPalettesKeyList =
                    new List<BodyPart>(bodyPartConstraintColorPalettes.Keys);
                for (var index = 0; index < bodyPartConstraintColorPalettesKeyList.Count; index++) {
                    WeightedColorPalette[] weightedColorPalettes =
                        bodyPartConstraintColorPalettes[bodyPartConstraintColorPalettesKeyList[index]];
                    SetWeightedColorPalettes(ref weightedColorPalettes, availableColorPalettes);
                    bodyPartConstraintColorPalettes[bodyPartConstraintColorPalettesKeyList[index]] =
                        weightedColorPalettes;
                }
            } else if (IsColorPaletteConstraint && colorPaletteConstraintColorPalettes != null) {
                var colorPaletteConstraintColorPalettesKeyList =
                    new List<ColorPalette>(colorPaletteConstraintColorPalettes.Keys);
                for (var index = 0; index < colorPaletteConstraintColorPalettesKeyList.Count; index++) {
                    WeightedColorPalette[] weightedColorPalettes =
                        colorPaletteConstraintColorPalettes[colorPaletteConstraintColorPalettesKeyList[index]];
                    SetWeightedColorPalettes(ref weightedColorPalettes, availableColorPalettes);
                    colorPaletteConstraintColorPalettes[colorPaletteConstraintColorPalettesKeyList[index]] =
                        weightedColorPalettes;
                }
            } else {
                // Also reached when a constraint type is set but its dictionary is null.
                SetWeightedColorPalettes(ref genericConstraintColorPalettes, availableColorPalettes);
            }
        }

        /// <summary>
        /// Matches the array length to newColorPalettes and rebinds entries by position, keeping
        /// old weights. New trailing entries get the default weight 1, and shrinking discards
        /// trailing weights.
        /// </summary>
        private void SetWeightedColorPalettes(ref WeightedColorPalette[] weightedColorPalettes,
            ColorPalette[]                                     newColorPalettes)
        {
            if (weightedColorPalettes == null) {
                weightedColorPalettes = new WeightedColorPalette[newColorPalettes.Length];
            } else {
                Array.Resize(ref weightedColorPalettes, newColorPalettes.Length);
            }

            for (var index1 = 0; index1 < weightedColorPalettes.Length; index1++) {
                if (weightedColorPalettes[index1] == null) {
                    weightedColorPalettes[index1] = new WeightedColorPalette(newColorPalettes[index1]);
                } else {
                    weightedColorPalettes[index1].ColorPalette = newColorPalettes[index1];
                }
            }
        }

        /// <summary>
        /// Pairs a palette with its draw weight, and is serializable so the lists are stored in the
        /// asset.
        /// </summary>
        [Serializable]
        public class WeightedColorPalette : WeightedPortraitElement {
            [SerializeField] private ColorPalette colorPalette;

            public WeightedColorPalette(ColorPalette colorPalette) { this.colorPalette = colorPalette; }

            public ColorPalette ColorPalette {
                get { return colorPalette; }
                set { colorPalette = value; }
            }
        }
    }
}
