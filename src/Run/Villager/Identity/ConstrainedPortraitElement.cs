using System;
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Kingdom.Run.Villager.Identity {
    /// <summary>
    /// Base for portrait slot assets; the constraint type picks which weighted list is used, keyed
    /// by the part or palette chosen for the constraining id at the same age step.
    /// </summary>
    public abstract class ConstrainedPortraitElement : SerializedScriptableObject {
        [SerializeField] private string                id;
        [SerializeField] private string                constrainingColorPalette;
        [SerializeField] private string                constrainingBodyPart;
        [SerializeField] private PortraitConstraintType constraintType = PortraitConstraintType.Generic;

        /// <summary>
        /// Set at runtime, not serialized; the pick methods dereference it, so it must be assigned
        /// first.
        /// </summary>
        public PortraitAgeStep AgeStep { get; set; }

        public string ConstrainingBodyPart { get { return constrainingBodyPart; } }

        public string ConstrainingColorPalette { get { return constrainingColorPalette; } }

        public string Id { get { return id; } }

        public bool IsBodyPartConstraint { get { return constraintType == PortraitConstraintType.BodyPart; } }

        public bool IsColorPaletteConstraint {
            get { return constraintType == PortraitConstraintType.ColorPalette; }
        }

        public bool IsGenericConstraint { get { return constraintType == PortraitConstraintType.Generic; } }

        public virtual void Copy(ConstrainedPortraitElement constrainedToCopy) {
            id                       = constrainedToCopy.id;
            constraintType           = constrainedToCopy.constraintType;
            constrainingColorPalette = constrainedToCopy.constrainingColorPalette;
            constrainingBodyPart     = constrainedToCopy.constrainingBodyPart;
        }

        /// <summary>
        /// Method that choose a random <see cref="WeightedPortraitElement"/> corresponding to the given weightedPortraitElements array.
        /// </summary>
        /// <param name="weightedPortraitElements">Array of <see cref="WeightedPortraitElement"/> that the method has to choose from.</param>
        /// <returns>A <see cref="WeightedPortraitElement"/> chosen by the method according to its weight.</returns>
        protected WeightedPortraitElement ChooseRandomElement(
            WeightedPortraitElement[] weightedPortraitElements) {
            WeightedPortraitElement chosenWeightedPortraitElement = null;

            // The int Range excludes the total, so randomSum is from 0 to total minus 1.
            var randomSum         = UnityEngine.Random.Range(0,
                                        GetWeightTotal(weightedPortraitElements));
            var weightSumReached = 0;

            // For each weightedPortraitElements
            for (var index = 0; index < weightedPortraitElements.Length; index++) {
                // Check if we have surpassed the random number
                if (weightSumReached > randomSum) {
                    // We break when we have found a "randomly" chosen weightedPortraitElement
                    break;
                }

                chosenWeightedPortraitElement = weightedPortraitElements[index];
                // Zero weights never stop the loop, so the element before them wins; an empty
                // array returns null.
                weightSumReached              += weightedPortraitElements[index].Weight;
            }


            // Return the chossen weightedPortraitElement
            return chosenWeightedPortraitElement;
        }

        /// <summary>
        /// Method that calculates a sum of the different weights contained in the given array of <see cref="WeightedPortraitElement"/>.
        /// </summary>
        /// <param name="weightedPortraitElements">Array of <see cref="WeightedPortraitElement"/> that the method has to calculate the sum's weight from.</param>
        /// <returns>The sum's weight of the given array of <see cref="WeightedPortraitElement"/>.</returns>
        protected int GetWeightTotal(WeightedPortraitElement[] weightedPortraitElements) {
            var weightSum = 0;
            for (var index = 0; index < weightedPortraitElements.Length; index++) {
                weightSum += weightedPortraitElements[index].Weight;
            }

            return weightSum;
        }

        public abstract class WeightedPortraitElement {
            public int Weight { get { return weight; } }

            #region INSPECTOR_FIELDS

            /// <summary>
            /// Starts at 1 so new entries are equally likely until an author edits them.
            /// </summary>
            [SerializeField] private int weight = 1;

            #endregion
        }
    }
}
