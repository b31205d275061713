/*
 * Picks and indexes the body part a villager portrait uses for one slot at one age step.
 * Candidates live in availableBodyParts and are mirrored into weighted lists. Those lists are
 * keyed by a constraining body part or color palette, or held in one generic list, depending on
 * the constraint type set in the base class. GetNewBodyPart finds the list that matches the
 * villager's current constraining choice, filters it by class, may reuse a parent's part, and
 * otherwise draws by weight through ChooseRandomElement. GetNewBodyPart reads the villager through
 * AgeStep, so AgeStep must be set before that call.
 */
using System;
using System.Collections.Generic;
using Kingdom.Run.Town;
using Kingdom.Run.Villager.Class;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Log;
using UnityEngine;

namespace Kingdom.Run.Villager.Identity {
    [CreateAssetMenu(fileName = "Constrained BodyParts 01",
        menuName = "Kingdom/Villager/Identity/New ConstrainedBodyParts", order = 0)]
    public class ConstrainedBodyParts : ConstrainedPortraitElement {
        /// <summary>
        /// Master list of parts for this slot. Stored indices refer to positions here, and
        /// RefreshBodyParts copies it position by position into the weighted lists.
        /// </summary>
        [SerializeField] private BodyPart[]                  availableBodyParts;
        /// <summary>
        /// Candidate lists used under a color palette constraint, keyed by the palette the villager
        /// has in the constraining slot.
        /// </summary>
        [SerializeField] private Dictionary<ColorPalette, WeightedBodyPart[]> colorPaletteConstraintBodyParts;
        /// <summary>
        /// Candidate lists used under a body part constraint, keyed by the part the villager has in
        /// the constraining slot.
        /// </summary>
        [SerializeField] private Dictionary<BodyPart, WeightedBodyPart[]> bodyPartConstraintBodyParts;
        /// <summary>
        /// Candidate list used when no constraint applies, and as the refresh target when the
        /// matching constraint dictionary is null.
        /// </summary>
        [SerializeField] private WeightedBodyPart[]          genericConstraintBodyParts;
        /// <summary>
        /// Another asset of the same type, exposed through ExtensionBodyParts and carried over by
        /// Copy.
        /// </summary>
        [SerializeField] private ConstrainedBodyParts        extensionBodyParts;

        public ConstrainedBodyParts ExtensionBodyParts { get { return extensionBodyParts; } }

        /// <summary>
        /// Copies the base settings, then this asset's lists by reference, so both assets share the
        /// same arrays and dictionaries afterwards. The argument is expected to be a
        /// ConstrainedBodyParts.
        /// </summary>
        public override void Copy(ConstrainedPortraitElement constrainedToCopy) {
            base.Copy(constrainedToCopy);

            var constrainedBodyPartsToCopy = constrainedToCopy as ConstrainedBodyParts;
            extensionBodyParts             = constrainedBodyPartsToCopy.extensionBodyParts;
            availableBodyParts             = constrainedBodyPartsToCopy.availableBodyParts;
            colorPaletteConstraintBodyParts =
                constrainedBodyPartsToCopy.colorPaletteConstraintBodyParts;
            bodyPartConstraintBodyParts = constrainedBodyPartsToCopy.bodyPartConstraintBodyParts;
            genericConstraintBodyParts  = constrainedBodyPartsToCopy.genericConstraintBodyParts;
        }

        /// <summary>
        /// Maps a stored index back to a part. A null list logs an error and yields null. An index
        /// past the end logs a warning and returns a freshly drawn part for the villager's current
        /// class, without inheritance, so an index saved against a longer list still resolves.
        /// </summary>
        public BodyPart GetBodyPart(int bodyPartIndex) {
            if (availableBodyParts == null) {
                TownManager.Instance.VillagerOwner.LogError(
                    $"Can't find a BodyPart in {Id} at index {bodyPartIndex}. availableBodyParts is null.",
                    CLogLevel.IMPORTANT, true, true);
                return null;
            }

            if (bodyPartIndex >= availableBodyParts.Length) {
                TownManager.Instance.VillagerOwner.LogWarning(
                    $"Can't find a BodyPart in {Id} at index {bodyPartIndex} --> Get a new BodyPart.",
                    CLogLevel.IMPORTANT, false, false);
                return GetNewBodyPart(this.AgeStep.PortraitIdentity.PhysicalIdentity.Identity.Villager.ClassesOwner
                                      .CurrentClass, false);
            }

            return availableBodyParts[bodyPartIndex];
        }

        /// <summary>
        /// Inverse of GetBodyPart. It returns -1 when the list is null or the part is absent, since
        /// Array.IndexOf returns -1 on a miss.
        /// </summary>
        public int GetBodyPartIndex(BodyPart bodyPart) {
            if (availableBodyParts == null) {
                TownManager.Instance.VillagerOwner.LogWarning($"{Id} does not have any availableBodyParts.");
                return -1;
            }

            return Array.IndexOf(availableBodyParts, bodyPart);
        }

        /// <summary>
        /// Draws a new part for this slot given the villager's main class; canInherit allows
        /// copying a parent's part.
        /// </summary>
        public BodyPart GetNewBodyPart(Kingdom.Run.Villager.Class.Class mainClass, bool canInherit) {
            WeightedBodyPart[] corespondingBodyParts = null;
            PhysicalIdentity   physicalIdentity       = this.AgeStep.PortraitIdentity.PhysicalIdentity;

            if (IsBodyPartConstraint) {
                var constrainingBodyPart = physicalIdentity.PortraitIdentity.GetBodyPart(AgeStep.Id,
                    ConstrainingBodyPart);
                // The constraining slot must already hold a part at this age step, because that
                // part is the dictionary key here.
                if (!bodyPartConstraintBodyParts.ContainsKey(constrainingBodyPart)) {
                    TownManager.Instance.VillagerOwner.LogError(
                        this.name + " does not contain the body part " + constrainingBodyPart.name +
                        " in its constraints.",
                        CLogLevel.LOG, true, true);
                }

                corespondingBodyParts = bodyPartConstraintBodyParts[constrainingBodyPart];
            } else if (IsColorPaletteConstraint) {
                var constrainingColorPalette = physicalIdentity.PortraitIdentity.GetColorPalette(
                    AgeStep.Id, ConstrainingColorPalette);
                if (!colorPaletteConstraintBodyParts.ContainsKey(
                    constrainingColorPalette)) {
                    TownManager.Instance.VillagerOwner.LogError(
                        this.name + " does not contain the color palette " + constrainingColorPalette.name +
                        " in its constraints.",
                        CLogLevel.LOG, true, true);
                }

                corespondingBodyParts =
                    colorPaletteConstraintBodyParts[constrainingColorPalette];
            } else {
                corespondingBodyParts = genericConstraintBodyParts;
            }

            // Keeps candidates with no class restriction plus those restricted to mainClass,
            // compared by Id. For example, parts tagged for class A, for no class and for class B,
            // with mainClass B, keep the last two.
            var validBodyParts = Array.FindAll(corespondingBodyParts, weightedBodyPart => {
                if (weightedBodyPart.BodyPart.SpecificClass == null ||
                    weightedBodyPart.BodyPart.SpecificClass.Id == mainClass.Id)
                    return true;

                else return false;
            });

            BodyPart randomBodyPart = null;
            // When no candidate fits the class, the draw falls back to the whole unfiltered list
            // by weight, so a part tagged for another class can be returned. Null comes back only
            // when that list is empty.
            if (validBodyParts.Length == 0) {
                TownManager.Instance.VillagerOwner.LogWarning(
                    "Can't find any suitable bodypart in " + this.name + " for the new villager class " +
                    mainClass.Id + ".");
                if (corespondingBodyParts.Length == 0) {
                    return null;
                }
                randomBodyPart = (ChooseRandomElement(corespondingBodyParts) as WeightedBodyPart).BodyPart;
            }


            // That means the chosen class did not have any bodyparts and had to check into the classless bodyparts
            if (randomBodyPart == null) {
                /* INHERITANCE */
                if (canInherit                                                                                &&
                    physicalIdentity.Identity.Villager.Legacy.Relative.ParentsKnown                           &&
                    !physicalIdentity.Identity.Villager.Legacy.Relative.HasBeenAdopted                        &&
                    UnityEngine.Random.Range(0f, 1f) <
                    physicalIdentity.PortraitIdentity.PhysicalLegacySettings.BodyPartInheranceChances[Id]) {
                    // Reached only when canInherit is set, the parents are known, the villager was
                    // not adopted, and a 0–1 roll falls below the chance stored for this slot's
                    // Id; a chance of 0.3 passes on rolls under 0.3. Female villagers copy
                    // ParentOwner's part in this slot at the same age step, and male villagers
                    // copy ParentPartner's.
                    randomBodyPart = (physicalIdentity.Female
                        ? physicalIdentity.Identity.Villager.Legacy.Relative.ParentOwner
                        : physicalIdentity.Identity.Villager.Legacy.Relative.ParentPartner).Identity.PhysicalIdentity
                                                                                           .PortraitIdentity
                                                                                              .GetBodyPart(AgeStep.Id,
                                                                                           Id);
                }

                // An inherited part is kept only if it is among the class-filtered candidates.
                // Otherwise, or when nothing was inherited, a weighted draw over validBodyParts
                // decides; weights 1 and 3 pick the second about three times in four.
                if (randomBodyPart == null || Array.Find(validBodyParts, weightBodyPart =>
                    weightBodyPart.BodyPart == randomBodyPart) == null) {
                    randomBodyPart = (ChooseRandomElement(validBodyParts) as WeightedBodyPart).BodyPart;
                }
            }

            return randomBodyPart;
        }

        /// <summary>
        /// Advances to the next index for cycling and wraps to 0 past the end, so with three parts
        /// index 2 becomes 0. A null list also resets to 0, and GetBodyPart then logs and returns
        /// null.
        /// </summary>
        public BodyPart GetNextBodyPart(int bodyPartIndex) {
            bodyPartIndex += 1;
            if (availableBodyParts == null || bodyPartIndex >= availableBodyParts.Length) {
                bodyPartIndex = 0;
            }

            return GetBodyPart(bodyPartIndex);
        }

        /// <summary>
        /// Rebuilds only the weighted lists the current constraint type uses, so they line up with
        /// availableBodyParts by position. Keys are copied to a list first because writing through
        /// the indexer while enumerating Keys would invalidate the enumerator.
        /// </summary>
        private void RefreshBodyParts() {
            if (availableBodyParts == null) {
                return;
            }

            if (IsBodyPartConstraint && bodyPartConstraintBodyParts != null) {
                var bodyPartConstraintBodyPartsKeyList =
                    new List<BodyPart>(bodyPartConstraintBodyParts.Keys);
                for (var index = 0; index < bodyPartConstraintBodyPartsKeyList.Count; index++) {
                    WeightedBodyPart[] weightedBodyParts =
                        bodyPartConstraintBodyParts[bodyPartConstraintBodyPartsKeyList[index]];
                    SetWeightedBodyParts(ref weightedBodyParts, availableBodyParts);
                    bodyPartConstraintBodyParts[bodyPartConstraintBodyPartsKeyList[index]] = weightedBodyParts;
                }
            } else if (IsColorPaletteConstraint && colorPaletteConstraintBodyParts != null) {
                List<ColorPalette>
                    colorPaletteConstraintBodyPartsKeyList = new List<ColorPalette>(colorPaletteConstraintBodyParts
                                                                                           .Keys);
                for (var index = 0; index < colorPaletteConstraintBodyPartsKeyList.Count; index++) {
                    WeightedBodyPart[] weightedBodyParts =
                        colorPaletteConstraintBodyParts[colorPaletteConstraintBodyPartsKeyList[index]];
                    SetWeightedBodyParts(ref weightedBodyParts, availableBodyParts);
                    colorPaletteConstraintBodyParts[colorPaletteConstraintBodyPartsKeyList[index]] =
                        weightedBodyParts;
                }
            } else {
                // Also taken when the type is a body part or palette constraint but that
                // dictionary is null.
                SetWeightedBodyParts(ref genericConstraintBodyParts, availableBodyParts);
            }
        }

        /// <summary>
        /// Resizes the array to the new length and rebinds each entry by position, keeping existing
        /// weights. With weights 5 and 1 against three new parts, parts 0 and 1 keep 5 and 1, and
        /// part 2 gets a new entry with the default weight 1. Shrinking drops trailing entries
        /// along with their weights.
        /// </summary>
        private void SetWeightedBodyParts(ref WeightedBodyPart[] weightedBodyParts, BodyPart[] newBodyParts) {
            if (weightedBodyParts == null) {
                weightedBodyParts = new WeightedBodyPart[newBodyParts.Length];
            } else {
                Array.Resize(ref weightedBodyParts, newBodyParts.Length);
            }

            for (var index1 = 0; index1 < weightedBodyParts.Length; index1++) {
                if (weightedBodyParts[index1] == null) {
                    weightedBodyParts[index1] = new WeightedBodyPart(newBodyParts[index1]);
                } else {
                    weightedBodyParts[index1].BodyPart = newBodyParts[index1];
                }
            }
        }

        /// <summary>
        /// Pairs one body part with the weight defined in WeightedPortraitElement. It is
        /// serializable so these lists are stored inside the asset.
        /// </summary>
        [Serializable]
        public class WeightedBodyPart : WeightedPortraitElement {
            [SerializeField] private BodyPart bodyPart;

            public WeightedBodyPart(BodyPart bodyPart) { this.bodyPart = bodyPart; }

            public BodyPart BodyPart {
                get { return bodyPart; }
                set { bodyPart = value; }
            }
        }
    }
}
